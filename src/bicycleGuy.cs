/*
 * Moves a rider along a chain of waypoints and switches it to a physics ragdoll when it is hit.
 * Start turns the waypoints into world points, freezes the child rigidbodies and records each
 * child bone's starting pose. activate sets the moving flag that both Update and FixedUpdate read.
 * enableRagdoll hands the body to physics, and Restart restores the recorded poses and the setup
 * Start made.
 */
using System.Collections.Generic;
using UnityEngine;

public class bicycleGuy : reloadableObject
{
    public Vector3[] wayPoints;
    public float moveSpeed;
    public float rotateSpeed;

    private int index;
    private bool moving = false;
    private bool dead = false;
    private Animator anim;
    private List<playerController.BasicResetObject> joints;
    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponentInChildren<Animator>();
        joints = new List<playerController.BasicResetObject>();
        for (int i = 0; i < wayPoints.Length; i++)
        {
            // Waypoints are authored relative to the object and kept in world space from here on,
            // so the path no longer moves with the rider.
            wayPoints[i] = transform.TransformPoint(wayPoints[i]);
        }

        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody b in bodies)
        {
            b.isKinematic = true;
            b.velocity = Vector3.zero;
            b.angularVelocity = Vector3.zero;
            b.Sleep();

            // Only child bones are recorded for Restart; the root body is left out.
            if (b.gameObject != gameObject)
            {
                joints.Add(new playerController.BasicResetObject(b.transform.position, b, b.transform.rotation));
            }
        }

        // After everything is frozen, the root body and the four arm bones are made dynamic again
        // so the arms can swing loosely.
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Collider>().enabled = true;
        anim.GetBoneTransform(HumanBodyBones.LeftLowerArm).GetComponent<Rigidbody>().isKinematic = false;
        anim.GetBoneTransform(HumanBodyBones.RightLowerArm).GetComponent<Rigidbody>().isKinematic = false;
        anim.GetBoneTransform(HumanBodyBones.LeftUpperArm).GetComponent<Rigidbody>().isKinematic = false;
        anim.GetBoneTransform(HumanBodyBones.RightUpperArm).GetComponent<Rigidbody>().isKinematic = false;

    }

    private void Update()
    {
        if (moving)
        {
            Vector3 dir = wayPoints[index] - transform.position;
            // Zeroing y keeps the heading level, so the rider never pitches toward a higher or
            // lower waypoint.
            dir.y = 0;
            dir.Normalize();

            // Speed is scaled by the local forward part of the heading, clamped to 0.4..1. A
            // waypoint straight ahead gives full moveSpeed, while one to the side or behind gives
            // 40%. For example, moveSpeed 5 with a target at 90° moves 2 units per second.
            transform.position = Vector3.MoveTowards(transform.position, wayPoints[index], moveSpeed * Time.deltaTime * Mathf.Clamp(transform.InverseTransformDirection(dir).z, 0.4f, 1f));
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), rotateSpeed * Time.deltaTime);

            // Within 0.1 units the next waypoint is taken. After the last one, moving stops and
            // index stays on the final entry until Restart sets it to 0.
            if (Vector3.Distance(transform.position, wayPoints[index]) < 0.1f)
            {
                if(index < wayPoints.Length - 1)
                {
                    index++;
                }
                else
                {
                    moving = false;
                }
            }
        }
    }

    private void FixedUpdate()
    {
        if (moving)
        {
            // Each physics step nudges the loose arms: the lower arms forward and the upper arms
            // toward the rider's left.
            anim.GetBoneTransform(HumanBodyBones.RightLowerArm).GetComponent<Rigidbody>().AddForce(transform.forward * 0.05f, ForceMode.VelocityChange);
            anim.GetBoneTransform(HumanBodyBones.LeftLowerArm).GetComponent<Rigidbody>().AddForce(transform.forward * 0.05f, ForceMode.VelocityChange);
            anim.GetBoneTransform(HumanBodyBones.LeftUpperArm).GetComponent<Rigidbody>().AddForce(-transform.right * 0.25f, ForceMode.VelocityChange);
            anim.GetBoneTransform(HumanBodyBones.RightUpperArm).GetComponent<Rigidbody>().AddForce(-transform.right * 0.25f, ForceMode.VelocityChange);
        }
    }

    public void activate()
    {
        GetComponent<AudioSource>().Play();
        moving = true;
    }

    /// <summary>
    /// Returns to the state Start left: flags cleared, animator on, recorded child poses put back,
    /// all bodies frozen, then the root and arms freed again.
    /// </summary>
    public override void Restart()
    {
        moving = false;
        index = 0;
        dead = false;
        GetComponent<AudioSource>().Stop();
        anim.enabled = true;
        for (int i = 0; i < joints.Count; i++)
        {
            joints[i].rb.transform.position = joints[i].startingPosition;
            joints[i].rb.transform.rotation = joints[i].startingRotation;
        }

        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody b in bodies)
        {
            b.isKinematic = true;
            b.velocity = Vector3.zero;
            b.angularVelocity = Vector3.zero;
            b.Sleep();
        }

        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Collider>().enabled = true;
        anim.GetBoneTransform(HumanBodyBones.LeftLowerArm).GetComponent<Rigidbody>().isKinematic = false;
        anim.GetBoneTransform(HumanBodyBones.RightLowerArm).GetComponent<Rigidbody>().isKinematic = false;
        anim.GetBoneTransform(HumanBodyBones.LeftUpperArm).GetComponent<Rigidbody>().isKinematic = false;
        anim.GetBoneTransform(HumanBodyBones.RightUpperArm).GetComponent<Rigidbody>().isKinematic = false;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        if (wayPoints != null && wayPoints.Length > 1)
        {
            for (int i = 0; i < wayPoints.Length-1; i++)
            {
                Gizmos.DrawSphere(gizmoPoint(wayPoints[i]), 0.2f);
                Gizmos.DrawLine(gizmoPoint(wayPoints[i]), gizmoPoint(wayPoints[i+1]));
            }
            Gizmos.DrawSphere(gizmoPoint(wayPoints[wayPoints.Length-1]), 0.2f);
        }
    }

    // In play mode Start has already turned the waypoints into world positions.
    private Vector3 gizmoPoint(Vector3 point)
    {
        return Application.isPlaying ? point : transform.TransformPoint(point);
    }

    public void enableRagdoll()
    {
        // The dead flag turns repeat hits into no-ops until Restart, so the scream and impulse
        // happen once.
        if (dead) return;
        dead = true;
        moving = false;
        GetComponent<AudioSource>().Stop();
        soundEngine.soundMaster.playClipAt(transform.position, null, "wilhelm");
        GetComponentInChildren<Animator>().enabled = false;
        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
        // Every body, the root included, becomes dynamic and gets a forward impulse of 15. The
        // root is then made kinematic again with its collider off, leaving the limbs to fall.
        foreach(Rigidbody rb in bodies)
        {
            rb.isKinematic = false;
            rb.AddForce(transform.forward * 15f, ForceMode.Impulse);
        }
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<Collider>().enabled = false;
    }
}
