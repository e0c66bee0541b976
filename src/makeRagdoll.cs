/*
 * Turns a humanoid character into a physics ragdoll by adding a Rigidbody and a collider to eleven
 * bones found through the Animator's humanoid mapping, plus a CharacterJoint on every bone but the
 * hips. The bodies form a tree rooted at the hips: thighs and spine hang from the hips, shins from
 * thighs, head and upper arms from the spine, and lower arms from upper arms. Because of
 * ExecuteInEditMode, Start also runs in the editor, so the ragdoll can be built there. The
 * component then destroys itself, so it builds once per attach. foundAnimator reports whether the
 * Animator is ready for the bone lookups.
 */
using UnityEngine;


[ExecuteInEditMode]
[RequireComponent(typeof(Animator))]
public class makeRagdoll : MonoBehaviour
{

	
	/// <summary>
	/// Cached in Start; createRagdoll reads it for every bone, and foundAnimator returns false
	/// while it is unset.
	/// </summary>
	Animator anim;

    // Start is called before the first frame update
    void Start()
    {
        anim=GetComponent<Animator>();
        createRagdoll();
    }

	/// <summary>
	/// GetBoneTransform returns null for a bone the avatar does not map, and the .gameObject access
	/// then throws, leaving the bones before it half built. Each joint's connected body must
	/// already have its Rigidbody, so the order matters: the hips come before legs and spine, and
	/// the spine before the head and arms that connect to it.
	/// </summary>
	public void createRagdoll()
	{
		//hips
		
		GameObject hip = anim.GetBoneTransform(HumanBodyBones.Hips).gameObject;

        	hip.AddComponent<Rigidbody>();
        	// Masses add up to 20: hips 3.125 + spine 3.125 + four leg parts at 1.875 (7.5) + head
        	// 1.25 + four arm parts at 1.25 (5); the sum gives the relative weight between
        	// limbs.
        	hip.GetComponent<Rigidbody>().mass = 3.125f;
        	hip.AddComponent<BoxCollider>();


        	// Sizes and centers are in the bone's local space, so they scale with the bone's
        	// transform.
        	hip.GetComponent<BoxCollider>().size = new Vector3(0.002172212f, 0.0009785194f, 0.001814968f);
       		hip.GetComponent<BoxCollider>().center = new Vector3(-8.875355E-05f, 0.0007995206f, 8.896055E-05f);


		//left thigh
		
		GameObject leftThigh = anim.GetBoneTransform(HumanBodyBones.LeftUpperLeg).gameObject;
        	leftThigh.AddComponent<Rigidbody>();
 	      leftThigh.GetComponent<Rigidbody>().mass = 1.875f;
        	leftThigh.AddComponent<CharacterJoint>();
        	leftThigh.AddComponent<CapsuleCollider>();

        	CharacterJoint leftHipJoint = leftThigh.GetComponent<CharacterJoint>();
        	leftHipJoint.connectedBody = hip.GetComponent<Rigidbody>();
        	// The axis is the twist axis and swingAxis the swing axis, both in the thigh's local
        	// space; the right hip uses the same values.
        	leftHipJoint.axis = new Vector3(1, 0, 0);
        	leftHipJoint.swingAxis = new Vector3(0, 0, -1);
        	// The connected anchor on the hips is derived from the current pose, so the pose at
        	// build time becomes the joint's reference.
        	leftHipJoint.autoConfigureConnectedAnchor = true;
        	// Projection pulls the body back when the joint drifts well beyond its limits, keeping
        	// limbs from separating at high speed.
        	leftHipJoint.enableProjection = true;

        	CapsuleCollider leftThighCollider = leftThigh.GetComponent<CapsuleCollider>();
        	leftThighCollider.radius = .0007f;
        	leftThighCollider.height = .0026f;
        	// With height 0.0026 centered at 0.0017, the capsule spans local y from 0.0004 to
        	// 0.003 along the thigh bone.
        	leftThighCollider.center = new Vector3(0f, 0.0017f, 0f);

		//left shin
		
		GameObject leftShin = anim.GetBoneTransform(HumanBodyBones.LeftLowerLeg).gameObject;
        // Built like the thigh but hung from the thigh's body, which must already exist.
        leftShin.AddComponent<Rigidbody>();
        leftShin.GetComponent<Rigidbody>().mass = 1.875f;
        leftShin.AddComponent<CharacterJoint>();
        leftShin.AddComponent<CapsuleCollider>();

        CharacterJoint leftKneeJoint = leftShin.GetComponent<CharacterJoint>();
        leftKneeJoint.connectedBody = leftThigh.GetComponent<Rigidbody>();
        leftKneeJoint.axis = new Vector3(1, 0, 0);
        leftKneeJoint.swingAxis = new Vector3(0, 0, -1);
        leftKneeJoint.autoConfigureConnectedAnchor = true;
        leftKneeJoint.enableProjection = true;

        CapsuleCollider leftShinCollider =leftShin.GetComponent<CapsuleCollider>();
        leftShinCollider.radius = 0.0006f;
        leftShinCollider.height = 0.004105234f;
        // The center is exactly half the height, so the capsule spans local y from 0 to
        // 0.004105234, starting at the shin bone's origin.
        leftShinCollider.center = new Vector3(0f, 0.002052617f, 0f);

 		//right thigh
		
		GameObject rightThigh = anim.GetBoneTransform(HumanBodyBones.RightUpperLeg).gameObject;
        	rightThigh.AddComponent<Rigidbody>();
 	      rightThigh.GetComponent<Rigidbody>().mass = 1.875f;
        	rightThigh.AddComponent<CharacterJoint>();
        	rightThigh.AddComponent<CapsuleCollider>();

        	CharacterJoint rightHipJoint = rightThigh.GetComponent<CharacterJoint>();
        	rightHipJoint.connectedBody = hip.GetComponent<Rigidbody>();
        	rightHipJoint.axis = new Vector3(1, 0, 0);
        	rightHipJoint.swingAxis = new Vector3(0, 0, -1);
        	rightHipJoint.autoConfigureConnectedAnchor = true;
        	rightHipJoint.enableProjection = true;

        	CapsuleCollider rightThighCollider = rightThigh.GetComponent<CapsuleCollider>();
        	rightThighCollider.radius = .0007f;
        	rightThighCollider.height = .0026f;
        	rightThighCollider.center = new Vector3(0f, 0.0017f, 0f);

        //right shin
		
		GameObject rightShin = anim.GetBoneTransform(HumanBodyBones.RightLowerLeg).gameObject;
        rightShin.AddComponent<Rigidbody>();
        rightShin.GetComponent<Rigidbody>().mass = 1.875f;
        rightShin.AddComponent<CharacterJoint>();
        rightShin.AddComponent<CapsuleCollider>();

        CharacterJoint rightKneeJoint = rightShin.GetComponent<CharacterJoint>();
        rightKneeJoint.connectedBody = rightThigh.GetComponent<Rigidbody>();
        rightKneeJoint.axis = new Vector3(1, 0, 0);
        rightKneeJoint.swingAxis = new Vector3(0, 0, -1);
        rightKneeJoint.autoConfigureConnectedAnchor = true;
        rightKneeJoint.enableProjection = true;

        CapsuleCollider rightShinCollider = rightShin.GetComponent<CapsuleCollider>();
        rightShinCollider.radius = 0.0006f;
        rightShinCollider.height = 0.004105234f;
        rightShinCollider.center = new Vector3(0f, 0.002052617f, 0f);

        
        //spine
        GameObject spine = anim.GetBoneTransform(HumanBodyBones.Spine).gameObject;
        spine.AddComponent<Rigidbody>();
        spine.GetComponent<Rigidbody>().mass = 3.125f;
        spine.AddComponent<CharacterJoint>();
        spine.AddComponent<BoxCollider>();

        CharacterJoint spineJoint = spine.GetComponent<CharacterJoint>();
        spineJoint.connectedBody = hip.GetComponent<Rigidbody>();
        spineJoint.axis = new Vector3(1, 0, 0);
        // The spine swings about +z, while both legs use -z.
        spineJoint.swingAxis = new Vector3(0, 0, 1);
        spineJoint.autoConfigureConnectedAnchor = true;
        spineJoint.enableProjection = true;

        BoxCollider spineCollider = spine.GetComponent<BoxCollider>();
        spineCollider.size = new Vector3(0.00199706f, 0.003405712f, 0.002119811f);
        spineCollider.center = new Vector3(4.198521E-05f, 0.001702853f, 8.175435E-05f);

        //head
        GameObject head = anim.GetBoneTransform(HumanBodyBones.Head).gameObject;
        head.AddComponent<Rigidbody>();
        head.GetComponent<Rigidbody>().mass = 1.25f;
        head.AddComponent<CharacterJoint>();
        head.AddComponent<SphereCollider>();

        // The head hangs straight from the spine body, so the spine's Rigidbody carries the head
        // and both arms.
        CharacterJoint neckJoint = head.GetComponent<CharacterJoint>();
        neckJoint.connectedBody = spine.GetComponent<Rigidbody>();
        neckJoint.axis = new Vector3(1, 0, 0);
        neckJoint.swingAxis = new Vector3(0, 0, 1);
        neckJoint.autoConfigureConnectedAnchor = true;
        neckJoint.enableProjection = true;

        SphereCollider headCollider = head.GetComponent<SphereCollider>();
        headCollider.radius = 0.001f;
        // Radius 0.001 centered 0.0009 up places the sphere mostly above the head bone's origin.
        headCollider.center = new Vector3(0f, 0.0009f, 0f);


   
        //left arm
        GameObject leftUpArm = anim.GetBoneTransform(HumanBodyBones.LeftUpperArm).gameObject;
        leftUpArm.AddComponent<Rigidbody>();
        leftUpArm.GetComponent<Rigidbody>().mass = 1.25f;
        leftUpArm.AddComponent<CapsuleCollider>();
        // Here the collider is added before the joint; the order has no effect because the
        // Rigidbody already exists.
        leftUpArm.AddComponent<CharacterJoint>();

        CharacterJoint leftShoulderJoint = leftUpArm.GetComponent<CharacterJoint>();
        leftShoulderJoint.connectedBody = spine.GetComponent<Rigidbody>();
        leftShoulderJoint.axis = new Vector3(-1, 0, 0);
        leftShoulderJoint.swingAxis = new Vector3(0, 0, 1);
        leftShoulderJoint.autoConfigureConnectedAnchor = true;
        leftShoulderJoint.enableProjection = true;

        CapsuleCollider leftUpArmCollider = leftUpArm.GetComponent<CapsuleCollider>();
        leftUpArmCollider.radius = 0.0007f;
        leftUpArmCollider.height = 0.0026f;
        leftUpArmCollider.center = new Vector3(0f, 0.001f, 0f);

        //left elbow
        GameObject leftLowArm = anim.GetBoneTransform(HumanBodyBones.LeftLowerArm).gameObject;
        leftLowArm.AddComponent<Rigidbody>();
        leftLowArm.GetComponent<Rigidbody>().mass = 1.25f;
        leftLowArm.AddComponent<CapsuleCollider>();
        leftLowArm.AddComponent<CharacterJoint>();

        CharacterJoint leftElbowJoint = leftLowArm.GetComponent<CharacterJoint>();
        leftElbowJoint.connectedBody = leftUpArm.GetComponent<Rigidbody>();
        // The elbows twist about local z and swing about x, unlike the other joints, which twist
        // about x.
        leftElbowJoint.axis = new Vector3(0, 0, 1);
        leftElbowJoint.swingAxis = new Vector3(1, 0, 0);
        leftElbowJoint.autoConfigureConnectedAnchor = true;
        leftElbowJoint.enableProjection = true;

        CapsuleCollider leftLowArmCollider = leftLowArm.GetComponent<CapsuleCollider>();
        leftLowArmCollider.radius = 0.0006763488f;
        leftLowArmCollider.height = 0.00302705f;
        // The tiny x and z offsets keep the capsule on the bone's y line.
        leftLowArmCollider.center = new Vector3(1.666041E-09f, 0.001868219f, -7.45002E-11f);

        //right arm
        GameObject rightUpArm = anim.GetBoneTransform(HumanBodyBones.RightUpperArm).gameObject;
        rightUpArm.AddComponent<Rigidbody>();
        rightUpArm.GetComponent<Rigidbody>().mass = 1.25f;
        rightUpArm.AddComponent<CapsuleCollider>();
        rightUpArm.AddComponent<CharacterJoint>();

        CharacterJoint rightShoulderJoint = rightUpArm.GetComponent<CharacterJoint>();
        rightShoulderJoint.connectedBody = spine.GetComponent<Rigidbody>();
        rightShoulderJoint.axis = new Vector3(-1, 0, 0);
        rightShoulderJoint.swingAxis = new Vector3(0, 0, 1);
        rightShoulderJoint.autoConfigureConnectedAnchor = true;
        rightShoulderJoint.enableProjection = true;

        CapsuleCollider rightUpArmCollider = rightUpArm.GetComponent<CapsuleCollider>();
        rightUpArmCollider.radius = 0.0007f;
        rightUpArmCollider.height = 0.0026f;
        rightUpArmCollider.center = new Vector3(0f, 0.001f, 0f);

        //right elbow
        GameObject rightLowArm = anim.GetBoneTransform(HumanBodyBones.RightLowerArm).gameObject;
        rightLowArm.AddComponent<Rigidbody>();
        rightLowArm.GetComponent<Rigidbody>().mass = 1.25f;
        rightLowArm.AddComponent<CapsuleCollider>();
        rightLowArm.AddComponent<CharacterJoint>();

        CharacterJoint rightElbowJoint = rightLowArm.GetComponent<CharacterJoint>();
        rightElbowJoint.connectedBody = rightUpArm.GetComponent<Rigidbody>();
        rightElbowJoint.axis = new Vector3(0, 0, 1);
        rightElbowJoint.swingAxis = new Vector3(1, 0, 0);
        rightElbowJoint.autoConfigureConnectedAnchor = true;
        rightElbowJoint.enableProjection = true;

        CapsuleCollider rightLowArmCollider = rightLowArm.GetComponent<CapsuleCollider>();
        rightLowArmCollider.radius = 0.0006763488f;
        rightLowArmCollider.height = 0.00302705f;
        rightLowArmCollider.center = new Vector3(1.666041E-09f, 0.001868219f, -7.45002E-11f);


		// Only a Rigidbody already on the character's own GameObject is touched here; the bone
		// bodies added above keep their default settings.
		if(GetComponent<Rigidbody>())
			{
				GetComponent<Rigidbody>().isKinematic = false;
			}

    
		// DestroyImmediate works in edit mode, where Destroy cannot be used. The added bodies,
		// joints and colliders stay, while this builder is gone.
		DestroyImmediate(GetComponent<makeRagdoll>());
	}

	/// <summary>
	/// Lets a caller check that bone lookups can work before building, since GetBoneTransform needs
	/// an avatar.
	/// </summary>
	public bool foundAnimator()
	{
		// False when there is no animator yet, or it lacks a controller or an avatar.
		if(!anim || anim.runtimeAnimatorController==null || anim.avatar == null)
		{
			return false;
		}
		else
		{
			return true;
		}
	}
}
