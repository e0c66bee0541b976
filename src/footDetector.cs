/*
 * Checks whether ground lies close below one lower leg. If it does, a footstep plays where the
 * ground was hit. If the gap is too large or no ground is found, the character drops into its
 * falling ragdoll.
 */
using UnityEngine;

public class footDetector : MonoBehaviour
{
    private Rigidbody leftLeg, rightLeg;
    [Tooltip("Force downwards when foot is off the ground")]
    public float extraForce;
    private playerController controller;
    public float dropLimit=0.2f;

    private void Start()
    {
        controller=gameObject.GetComponent<playerController>();
        leftLeg=GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftLowerLeg).GetComponent<Rigidbody>();
        rightLeg=GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightLowerLeg).GetComponent<Rigidbody>();
    }

    public void checkLeg(string side)
    {
        // A side of "right" picks the right shin; any other string, including null, picks the left
        // one.
        Rigidbody leg=null;
        if(side=="right")
        {
            leg=rightLeg;
        }
        else 
        {
            leg=leftLeg;
        }
        int PostFXMask;
            int DefaultMask;
        int GroundMask;

        RaycastHit rh;
        PostFXMask = 1 << LayerMask.NameToLayer("postfX");
            DefaultMask=1<<LayerMask.NameToLayer("Default");
            GroundMask=1<<LayerMask.NameToLayer("ground");
        int layerMask = PostFXMask|DefaultMask|GroundMask;
        // The ray starts at the shin body's position and reaches at most 2 units straight down.
        Ray ray=new Ray(leg.position,Vector3.down);
        if(Physics.Raycast(ray,out rh,2f,layerMask))
        {
            soundEngine.soundMaster.playClipAt(rh.point,null,"footstep");
            // With dropLimit 0.2, a hit at 0.15 only plays the footstep, while a hit at 0.5 plays
            // it and then triggers "fall". With no hit within 2 units, "fall" is triggered without
            // a footstep.
            if(rh.distance>dropLimit)
            {
                controller.enableRagdoll("fall");
                // The leg push and disabling run even when enableRagdoll returns early, for
                // example while already dead or in god mode.
                leg.AddForce(Vector3.down*extraForce);
                this.enabled=false;
            }
        }
        else
        {
            controller.enableRagdoll("fall");
            leg.AddForce(Vector3.down*extraForce);
            this.enabled=false;
        }
    }
}
