/*
 * Holds one global controller that blends the virtual camera's follow offset to a new value over a
 * given time. Awake registers the instance and starts a blend to (0, 4, 6). Each cameraTrigger
 * call stops any running blend and starts a new one from the current offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class cameraController : MonoBehaviour
{
    CinemachineVirtualCamera vCam;
    public static cameraController masterCamera;
    private Coroutine blend;
    private void Awake()
    {
        masterCamera = this;
        vCam = GetComponent<CinemachineVirtualCamera>();
        cameraTrigger(new Vector3(0, 4, 6), 0.2f);
    }

    public void cameraTrigger(Vector3 offset, float blendTime)
    {
        if (blend == null)
        {
            blend = StartCoroutine(lerpValues(offset, blendTime));
        }
        else
        {
            StopCoroutine(blend);
            blend = StartCoroutine(lerpValues(offset, blendTime));
        }
    }

    IEnumerator lerpValues(Vector3 offset, float lerpTime)
    {
        Vector3 startPoint = vCam.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset;
        float lerp = 0f;
        // The brain updates in LateUpdate while a blend runs and goes back to FixedUpdate when it
        // ends.
        Camera.main.GetComponent<CinemachineBrain>().m_UpdateMethod = CinemachineBrain.UpdateMethod.LateUpdate;
        while (!Mathf.Approximately(1f, lerp))
        {
            // lerp rises by deltaTime/lerpTime each frame. A lerpTime of 0 gives an infinite step,
            // so the blend ends in one frame.
            lerp = Mathf.MoveTowards(lerp, 1f, Time.deltaTime / lerpTime);
            vCam.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset = Vector3.Lerp(startPoint, offset, lerp);
            yield return null;
        }
        Camera.main.GetComponent<CinemachineBrain>().m_UpdateMethod = CinemachineBrain.UpdateMethod.FixedUpdate;
        blend = null;
    }
}
