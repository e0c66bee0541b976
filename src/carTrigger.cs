/*
 * A player-only trigger that activates the linked car and keeps its collider off until Restart
 * re-enables it.
 */
using UnityEngine;

public class carTrigger : reloadableObject
{
    public car target;
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            target.Activate();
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
