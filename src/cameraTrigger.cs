/*
 * A player-only trigger that asks the global camera controller to blend to its offset over
 * blendTime.
 */
using UnityEngine;

public class cameraTrigger : MonoBehaviour
{
    public float blendTime;
    public Vector3 offset;

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Player")
        {
            cameraController.masterCamera.cameraTrigger(offset, blendTime);
        }
    }
}
