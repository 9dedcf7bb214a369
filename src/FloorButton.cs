/*
 * Offers elevator floor choices to a player standing inside this trigger. On entry it adds one
 * action per entry in floors, unless the player already has actions; each handler parses its label
 * with int.Parse and passes the number to el.SetFloor. On exit it clears all of the player's
 * actions.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class FloorButton : MonoBehaviour
{
    public Elevator el;
    public List<string> floors;
    PlayerController pc;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        pc = other.GetComponent<PlayerController>();

        if(pc != null)
        {
            if (!pc.hasActions)
                PutActions();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        pc = other.GetComponent<PlayerController>();

        if (pc != null)
        {
            RemoveActions();
        }
    }

    void PutActions()
    {
        foreach (string floor in floors)
            pc.AddActions(floor, ()=>el.SetFloor(int.Parse(floor)), true);
    }

    void RefreshActions()
    {
        RemoveActions();
        PutActions();
    }

    void RemoveActions()
    {
        pc.RemoveActions();
    }
}
