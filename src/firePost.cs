/*
 * Cycles a fire jet on a countdown. When timer drops below zero, changeState switches between
 * shooting for shootTime with a looping sound and sleeping for sleepTime with an end sound. The
 * collider turns off as emission stops and back on 0.5 s after it restarts.
 */
using UnityEngine;

public class firePost : MonoBehaviour
{
    private Collider col;
    private ParticleSystem ps;
    public float sleepTime;
    public float shootTime;
    public float timer;
    public AudioSource loopSound;
    public AudioSource endSound;
    // Start is called before the first frame update
    void Start()
    {
        ps = GetComponent<ParticleSystem>();
        col = GetComponent<Collider>();
    }

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;
        if(timer < 0f)
        {
            changeState();
        }
    }

    private void changeState()
    {
        if (ps.isPlaying)
        {
            loopSound.Stop();
            endSound.Play();
            timer = sleepTime;
            ps.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            col.enabled = false;
        }
        else
        {
            loopSound.Play();
            timer = shootTime;
            ps.Play(true);
            Invoke("enableCollider", 0.5f);
        }
    }

    private void enableCollider()
    {
        col.enabled = true;
    }
}
