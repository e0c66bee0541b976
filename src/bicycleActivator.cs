/*
 * A player-only trigger that starts the linked bicycleGuy once and keeps its own collider off
 * until Restart turns it back on.
 */
using UnityEngine;

public class bicycleActivator : reloadableObject
{
    public bicycleGuy target;

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Player")
        {
            target.activate();
            GetComponent<Collider>().enabled = false;
        }
    }

    public override void Restart()
    {
        GetComponent<Collider>().enabled = true;
    }

    private void OnDestroy()
    {
        target = null;
    }
}
