/*
 * A player-only trigger that releases a set of kinematic rigidbodies, pushing each once with an
 * impulse of force along direction, then disables itself so it fires once. Restart turns the
 * trigger back on and makes the bodies kinematic again.
 */
using UnityEngine;

public class activateRigidbody : reloadableObject
{
    public Rigidbody[] bodies;
    public float force;
    public Vector3 direction;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            for (int i = 0; i < bodies.Length; i++)
            {
                bodies[i].isKinematic = false;
                bodies[i].AddForce(direction.normalized * force, ForceMode.Impulse);
            }

            GetComponent<Collider>().enabled = false;
        }
    }

    public override void Restart()
    {
        GetComponent<Collider>().enabled = true;

        for (int i = 0; i < bodies.Length; i++)
        {
            bodies[i].isKinematic = true;
        }
    }

    private void OnDrawGizmos()
    {
        // The editor gizmo shows the push direction as a 100-unit line.
        Gizmos.DrawLine(transform.position, transform.position + direction.normalized * 100f);
    }

    private void OnDestroy()
    {
        bodies = null;
    }
}
