/*
 * A reloadable vehicle that, once Activate is called, eases from rest toward a target point and
 * stops there with a sound. targetPos is authored relative to the car and turned into a world
 * point in Start.
 */
using UnityEngine;

public class car : reloadableObject
{
    private bool moving;
    public Vector3 targetPos;
    public float speed;
    private float speedIncrementer;

    private void Start()
    {
        targetPos = transform.TransformPoint(targetPos);
    }

    private void Update()
    {
        if (moving)
        {
            // speedIncrementer ramps from 0 to 1 over half a second, so the car accelerates up to
            // speed instead of starting at it.
            speedIncrementer = Mathf.MoveTowards(speedIncrementer, 1, Time.deltaTime * 2);
            transform.position = Vector3.MoveTowards(transform.position, targetPos, Time.deltaTime * speed * speedIncrementer);
            if (Vector3.Distance(transform.position, targetPos) < 0.1f)
            {
                soundEngine.soundMaster.playClipAt(transform.position, transform, "carstop");
                GetComponent<AudioSource>().Stop();
                moving = false;
            }
        }
    }

    public override void Restart()
    {
        moving = false;
        speedIncrementer = 0f;
        GetComponent<AudioSource>().Stop();
    }

    public void Activate()
    {
        // Repeat calls while moving are ignored. The engine loop starts after 0.5 s unless it is
        // already playing.
        if (moving) return;
        moving = true;
        if (!GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().PlayDelayed(0.5f);
            soundEngine.soundMaster.playClipAt(transform.position, transform, "carstart");
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // In play mode Start has already turned targetPos into a world position.
        Vector3 target = Application.isPlaying ? targetPos : transform.TransformPoint(targetPos);
        Gizmos.DrawLine(transform.position, target);
        Gizmos.DrawSphere(target, 0.2f);
    }
}
