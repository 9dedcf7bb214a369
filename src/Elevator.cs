/*
 * Drives an elevator car between floors and animates its two car doors plus the door of the
 * current floor. SetFloor takes a 1-based floor number, remembers the previous floor and starts a
 * move with the doors closing. While moving, Update closes the doors on the floor being left and
 * steps the car toward the target floor's position. Within safeDist the car stops and the doors
 * reopen at the new floor. When idle, the doors ease open or closed according to doorsOpen.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ElevatorFloor
{
    public int number;
    public GameObject door;
    public GameObject button;
    public Vector3 openPos;
    public Vector3 closedPos;
    public Vector3 position;
    public bool doorOpen;
}

public class Elevator : MonoBehaviour
{
    public List<ElevatorFloor> floors;
    public GameObject door1, door2;
    public GameObject elevator;
    public Vector3 d1OpenPos, d2OpenPos;
    public Vector3 d1ClosedPos, d2ClosedPos;
    public float safeDist;
    public float doorSpeed;
    public float elevatorSpeed;
    public int floor;
    public int lastFloor;

    public bool doorsOpen = true;

    bool moving;

    PlayerController pc;

    // Start is called before the first frame update
    void Start()
    {
        lastFloor = floor;
    }

    // Update is called once per frame
    void Update()
    {
        if (!moving)
        {
            if (doorsOpen)
            {
                // Lerp with a fixed fraction each frame closes a share of the remaining gap, so
                // door speed depends on frame rate and a door nears its target without exactly
                // reaching it.
                door1.transform.localPosition = Vector3.Lerp(door1.transform.localPosition, d1OpenPos, doorSpeed);
                door2.transform.localPosition = Vector3.Lerp(door2.transform.localPosition, d2OpenPos, doorSpeed);
                floors[floor].door.transform.localPosition = Vector3.Lerp(floors[floor].door.transform.localPosition, floors[floor].openPos, doorSpeed);
            }
            else
            {
                door1.transform.localPosition = Vector3.Lerp(door1.transform.localPosition, d1ClosedPos, doorSpeed);
                door2.transform.localPosition = Vector3.Lerp(door2.transform.localPosition, d2ClosedPos, doorSpeed);
                floors[floor].door.transform.localPosition = Vector3.Lerp(floors[floor].door.transform.localPosition, floors[floor].closedPos, doorSpeed);
            }
        }
        else
        {
            door1.transform.localPosition = Vector3.Lerp(door1.transform.localPosition, d1ClosedPos, doorSpeed);
            door2.transform.localPosition = Vector3.Lerp(door2.transform.localPosition, d2ClosedPos, doorSpeed);
            floors[lastFloor].door.transform.localPosition = Vector3.Lerp(floors[lastFloor].door.transform.localPosition, floors[lastFloor].closedPos, doorSpeed);

            Vector3 direction = floors[floor].position - elevator.transform.localPosition;
            Vector3 move = direction.normalized * elevatorSpeed * Time.deltaTime;

            // Clamping the step to the remaining offset keeps the car from overshooting: 0.05
            // units away with a 0.2-unit step moves just 0.05.
            if(move.magnitude > direction.magnitude)
            {
                move = direction;
            }

            elevator.transform.localPosition += move;

            if (reachTarget(elevator.transform.localPosition, floors[floor].position, safeDist))
            {
                moving = false;
                doorsOpen = true;
            }
        }
    }

    public void SetFloor(int num)
    {
        if (floor != num - 1)
        {
            lastFloor = floor;
            // Converts to a 0-based index into floors. A call with the current floor's number does
            // nothing.
            floor = num - 1;
            moving = true;
            doorsOpen = false;
        }
    }

    bool reachTarget(Vector3 current, Vector3 target, float dist)
    {
        if (Vector3.Distance(current, target) < dist) return true;
        return false;
    }
}
