/*
 * Drives a depth-of-field effect on the shared post-processing profile to blur the view. Update
 * starts a blur-and-clear cycle at random intervals between minInterval and maxInterval while the
 * player is neither dead nor victorious. startBlur runs a one-way blur that stays on, and endBlur
 * stops whatever is running and turns the effect off. All three share the single routine slot, so
 * only one coroutine changes focus distance at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class drunkVision : MonoBehaviour
{
    public PostProcessVolume volume;
    public float minInterval;
    public float maxInterval;
    private float lastActivationTime;
    private float interval;
    private Coroutine routine;
    public float changeTime;
    public playerController player;

    // Update is called once per frame
    void Update()
    {
        if(player != null)
        {
            // No new cycle starts while a blurIn or changeVision coroutine still holds the routine
            // slot.
            if((Time.time > lastActivationTime + interval) && (routine == null) && !player.Dead && !player.Victory)
            {
                routine = StartCoroutine(changeVision(changeTime));
                lastActivationTime = Time.time;
                interval = Random.Range(minInterval, maxInterval);
            }
        }
    }

    public void startBlur()
    {
        if(routine != null)
        {
            StopCoroutine(routine);
            routine = StartCoroutine(blurIn(3, 0));
        }
        else
        {
                routine = StartCoroutine(blurIn(3, 0));
        }
    }

    public void endBlur()
    {
        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;
            // Focus distance 3 with the effect disabled is the resting state that Start and
            // changeVision also leave.
            volume.sharedProfile.GetSetting<DepthOfField>().focusDistance.Override(3);
            volume.sharedProfile.GetSetting<DepthOfField>().enabled.Override(false);
        }
        else
        {
                volume.sharedProfile.GetSetting<DepthOfField>().focusDistance.Override(3);
                volume.sharedProfile.GetSetting<DepthOfField>().enabled.Override(false);
        }
    }

    IEnumerator blurIn(float start, float target)
    {
        float blend = start;
        volume.sharedProfile.GetSetting<DepthOfField>().enabled.Override(true);
        while (!Mathf.Approximately(blend, target))
        {
            // Focus distance moves at 0.5 units per second, so blurIn(3, 0) takes 6 seconds.
            blend = Mathf.MoveTowards(blend, target, Time.deltaTime / 2f);
            volume.sharedProfile.GetSetting<DepthOfField>().focusDistance.Override(blend);
            yield return null;
        }

        routine = null;
    }

    private void Start()
    {
        // sharedProfile edits change the profile asset itself, so Start sets focus to 3 and
        // disables the effect before use.
        volume.sharedProfile.GetSetting<DepthOfField>().focusDistance.Override(3);
        volume.sharedProfile.GetSetting<DepthOfField>().enabled.Override(false);
        interval = Random.Range(minInterval, maxInterval);
    }

    IEnumerator changeVision(float time)
    {
        volume.sharedProfile.GetSetting<DepthOfField>().enabled.Override(true);
        float blend = 3;
        while (!Mathf.Approximately(blend, 0))
        {
            // Each 3-unit leg moves at 2/time per second and lasts 1.5 × time seconds. For
            // example, changeTime 2 gives 3 s of blurring in and 3 s of clearing.
            blend = Mathf.MoveTowards(blend, 0, Time.deltaTime / time * 2);
            volume.sharedProfile.GetSetting<DepthOfField>().focusDistance.Override(blend);
            yield return null;
        }
        while (!Mathf.Approximately(blend, 3))
        {
            blend = Mathf.MoveTowards(blend, 3, Time.deltaTime / time * 2);
            volume.sharedProfile.GetSetting<DepthOfField>().focusDistance.Override(blend);
            yield return null;
        }

        routine = null;
        volume.sharedProfile.GetSetting<DepthOfField>().enabled.Override(false);
    }

}
