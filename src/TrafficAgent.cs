using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class TrafficAgent : MonoBehaviour
{
    public NavMeshAgent nma;

    public bool RandomPriority;
    public bool grabRandomWaypoints;
    public int size;
    public GameObject waypointsContainer;
    public List<Transform> waypoints;

    public int index;

    // Start is called before the first frame update
    void Start()
    {
        if (grabRandomWaypoints)
        {
            waypoints = new List<Transform>();
            // GetComponentsInChildren includes the container's own transform. Picks are drawn with
            // repeats, and the list length is the number of children plus one.
            List<Transform> list = new List<Transform>(waypointsContainer.GetComponentsInChildren<Transform>());

            for(int i = 0;i<list.Count;i++)
            {
                int rdm = Random.Range(0, list.Count);
                waypoints.Add(list[rdm]);
            }
        }

        nma = GetComponent<NavMeshAgent>();
        nma.isStopped = false;
        // index must already be valid for waypoints.
        nma.SetDestination(waypoints[index].transform.position);

        if (RandomPriority)
            nma.avoidancePriority = Random.Range(0, 100);
    }

    // Update is called once per frame
    void Update()
    {
        // Whenever the agent has no path and none is being computed, move to the next waypoint,
        // wrapping back to the first.
        if(!nma.pathPending && !nma.hasPath)
        {
            index++;
            if (index == waypoints.Count) index = 0;

            nma.SetDestination(waypoints[index].transform.position);
        }
    }
}
