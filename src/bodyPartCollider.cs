/*
 * Relays hits on one of the player's body parts. A collision with an object tagged damage while
 * the player is alive plays a sound and ragdolls the player, with a cause name chosen by what was
 * hit.
 */
using UnityEngine;

public class bodyPartCollider : MonoBehaviour
{
    public playerController player;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "damage" && !player.Dead)
        {
            if (!player.Dead) soundEngine.soundMaster.playClipAt(transform.position, null, "segway");
            // A bicycleGuy hit ragdolls both sides. A Garbage soundObject gives garbage, and
            // anything else gives default.
            if(collision.gameObject.GetComponent<bicycleGuy>())
            {
                player.enableRagdoll("segway");
                collision.gameObject.GetComponent<bicycleGuy>().enableRagdoll();
            }
            else if (collision.gameObject.GetComponent<soundObject>())
            {
                if(collision.gameObject.GetComponent<soundObject>().type == soundObject.objectType.Garbage)
                {
                    player.enableRagdoll("garbage");
                }
                else
                {
                    player.enableRagdoll("default");
                }
            }
            else
            {
                player.enableRagdoll("default");
            }
        }
    }
}
