/*
 * Plays a puke burst and vomit sound at random intervals through a self-rescheduling Invoke, and
 * burps between pukes, each gated by a settingsManager flag.
 */
using UnityEngine;

public class pukeEngine : MonoBehaviour {
    public float minPukeInterval;
    public float maxPukeInterval;

    public ParticleSystem pukeSystem;
    public ParticleSystem burpSystem;

    public float burpInterval;
    private float lastBurpTime;

    void Start() {
        // Backdating by half an interval makes the first burp due half an interval after start.
        lastBurpTime = Time.time-burpInterval/2;
        Invoke("puke",Random.Range(minPukeInterval,maxPukeInterval));
    }

    void Update() {
        if (Time.time>lastBurpTime+burpInterval &&!pukeSystem.isPlaying){
            if(settingsManager.burpingEnabled){
                // Backdating up to 3 seconds randomly shortens the next gap; interval 10 gives 7
                // to 10 seconds.
                lastBurpTime = Time.time - Random.Range(0f,3f);
                soundEngine.soundMaster.playClipAt(transform.position,transform, "burp");
                burpSystem.Play(false);
            }
        }
    }

    void puke() {
        if(settingsManager.pukingEnabled){
            pukeSystem.Play(true);
            soundEngine.soundMaster.playClipAt(transform.position,null, "vomit");
        }
        // Rescheduled even when puking is disabled, so re-enabling resumes it.
        Invoke("puke",Random.Range(minPukeInterval,maxPukeInterval));
    }
}
