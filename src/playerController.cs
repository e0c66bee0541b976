/*
 * Drives a humanoid character from camera-relative input through root motion. It switches the
 * character to a ragdoll when something kills it, and restores the character and the level when
 * Space is pressed. Update turns input into move and turn values for the Animator, and
 * OnAnimatorMove feeds the resulting root motion into the root Rigidbody. FixedUpdate tracks each
 * bone's velocity so enableRagdoll can hand that motion to the physics bodies when the animator
 * stops. Start snapshots every non-ragdoll Rigidbody and every reloadableObject in the scene.
 * Restart puts them back, resets the player and camera damping, and re-enables bone collisions
 * after a delay.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Cinemachine;

public class playerController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, before any Start, so other scripts can reach the active player; the last
    /// instance to wake wins.
    /// </summary>
    public static playerController player;
	Animator anim;
    private Rigidbody rb;

	Camera cam;

	//input tracking
	[SerializeField]
	float inputSpeed;
	[SerializeField]
	float rotationInputSpeed;
	float horizontal, vertical, rotationHorizontal, rotationVertical;

	//movement
	public float rotateSpeed, walkSpeed;
	Vector3 move = new Vector3();
	Vector3 rotationDir = new Vector3();

	/// <summary>
	/// Snapshot of a level body's pose at Start, which Restart uses to put it back.
	/// </summary>
	public class BasicResetObject
	{
		public Vector3 startingPosition;
		public Rigidbody rb;
		public Quaternion startingRotation;

		public BasicResetObject(Vector3 pos,Rigidbody rb,Quaternion rot)
		{
			startingPosition=pos;
			this.rb=rb;
			startingRotation=rot;
		}

	}

	//ragdoll stuff
    private List<Rigidbody> joints;
    /// <summary>
    /// Parallel to joints: entry i belongs to joints[i].
    /// </summary>
    private List<Vector3> jointVelocities, previousJointPositions;
	public float extraRagdollForce;
	private Vector3 startingPosition;
	private bool dead=false;
    private Vector3 cameraStartingPosition;
	public CinemachineVirtualCamera vCam;
	private List<BasicResetObject> allLevelRigidbodies;
	private List<reloadableObject> allReloadableObjects;
	public bool Dead{
		get{
			return dead;
		}
	}
	private bool godMode=false;
	public drunkVision blurObject;
	/// <summary>
	/// deathTime starts at -1 and spawnTime at 0. Restart is therefore allowed at once, and
	/// enableRagdoll ignores deaths during the first half second of play.
	/// </summary>
	private float deathTime,spawnTime;
	private bool victory;
	public bool Victory{
		get{
			return victory;
		}
	}
    void Awake()
    {
        player=this;
    }
    // Start is called before the first frame update
    void Start()
    {
        deathTime=-1;
        allReloadableObjects=new List<reloadableObject>();
        // Collected once, so objects created later are not reset by Restart.
        allReloadableObjects.AddRange(FindObjectsOfType(typeof(reloadableObject)) as reloadableObject[]);
        cameraStartingPosition=vCam.transform.position;
        startingPosition=this.transform.position;
        rb=GetComponent<Rigidbody>();

        anim = GetComponent<Animator>();
		cam=Camera.main;
        initializeBones();
		List<Rigidbody> allRigidbodies=new List<Rigidbody>();
		allLevelRigidbodies=new List<BasicResetObject>();

		List<Rigidbody> ragdollBodies=new List<Rigidbody>();
		allRigidbodies.AddRange(FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[]);

		// Bodies on the "ragdoll" layer are gathered first and removed afterwards, so the snapshot
		// list skips them. If that layer name does not exist, NameToLayer gives -1, no object
		// matches, and nothing is skipped.
		for(int i=0;i<allRigidbodies.Count;i++)
		{
			if(allRigidbodies[i].gameObject.layer==LayerMask.NameToLayer("ragdoll"))
			{
				ragdollBodies.Add(allRigidbodies[i]);
			}
		}

		for(int i=0;i<ragdollBodies.Count;i++)
		{
			allRigidbodies.Remove(ragdollBodies[i]);
		}

		for(int i=0;i<allRigidbodies.Count;i++)
		{
			allLevelRigidbodies.Add(new BasicResetObject(allRigidbodies[i].transform.position,allRigidbodies[i],allRigidbodies[i].transform.rotation));
		}

	}

	private void Restart()
	{


		// Ignores Space for 0.65 s after death, the same window Update uses before ending the
		// blur; dying at t=10 allows a restart from t=10.65.
		if(Time.time<deathTime+0.65f)
		{
			return;
		}
		spawnTime=Time.time;
		gameplayText.textManager.textDisappear();
		dead=false;
		// Zero damping lets the virtual camera jump straight to the respawn point;
		// setVirtualCameraDampening sets it back to 1 a second later.
		vCam.GetCinemachineComponent<CinemachineTransposer>().m_XDamping = 0;
    	vCam.GetCinemachineComponent<CinemachineTransposer>().m_ZDamping=0;
    	vCam.GetCinemachineComponent<CinemachineTransposer>().m_YDamping=0;
		for(int i=0;i<allLevelRigidbodies.Count;i++)
		{
			allLevelRigidbodies[i].rb.Sleep();
			allLevelRigidbodies[i].rb.velocity=Vector3.zero;
			allLevelRigidbodies[i].rb.transform.position=allLevelRigidbodies[i].startingPosition;
			allLevelRigidbodies[i].rb.transform.rotation=allLevelRigidbodies[i].startingRotation;
		}
		for(int i=0;i<joints.Count;i++)
		{
			// Bones stay kinematic with collisions off, so they follow the animation without
			// touching the reset level. activateJoints turns collisions back on 0.5 s later.
			joints[i].isKinematic=true;
			joints[i].Sleep();
			joints[i].velocity=Vector3.zero;
            joints[i].detectCollisions=false;

		}
        // Invoked by name, so renaming activateJoints stops this call without a compile error.
        Invoke("activateJoints",0.5f);
		rb.velocity=Vector3.zero;
		rb.isKinematic=false;

		

		//enable animator
		GetComponent<Collider>().enabled = true;
		anim.enabled = true;
		anim.SetFloat("Forward",0);
		anim.SetFloat("TurnAngle", 0);

		move = Vector3.zero;
		rotationDir = Vector3.zero;

		for(int i=0;i<allReloadableObjects.Count;i++)
		{
			allReloadableObjects[i].Restart();
		}

		// Only the position is reset; the character keeps its last rotation.
		this.transform.position=startingPosition;
        StartCoroutine(setVirtualCameraDampening());        

		

	}

    private IEnumerator setVirtualCameraDampening()
    {
        yield return new WaitForSeconds(1f);
        vCam.GetCinemachineComponent<CinemachineTransposer>().m_XDamping = 1f;
    	vCam.GetCinemachineComponent<CinemachineTransposer>().m_ZDamping=1f;
    	vCam.GetCinemachineComponent<CinemachineTransposer>().m_YDamping=1f;
    }
	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Space) && dead==true)
		{
            if(blurObject && Time.time>=deathTime+0.65f)
            {
                blurObject.endBlur();
            }
			Restart();
		}


		// v is the camera forward flattened onto the ground plane, while h keeps the camera right
		// as it is.
		Vector3 v = cam.transform.forward;
		v.y = 0;
		v.Normalize();
		Vector3 h = cam.transform.right;
		if(!victory)
		{
			// Both branches behave the same: horizontal moves toward the raw axis by inputSpeed
			// times deltaTime per frame. With inputSpeed 4 at 60 fps that is about 0.067 a frame,
			// so going from 0 to 1 takes 15 frames.
			if(Mathf.Abs(Input.GetAxisRaw("Horizontal"))<0.2f)
			{
				horizontal = Mathf.MoveTowards(horizontal, Input.GetAxisRaw("Horizontal"), Time.deltaTime * inputSpeed);

			}
			else
			{
				horizontal = Mathf.MoveTowards(horizontal, Input.GetAxisRaw("Horizontal"), Time.deltaTime * inputSpeed);

			}

			if(Mathf.Abs(Input.GetAxisRaw("Vertical"))<0.2f)
			{
				vertical = Mathf.MoveTowards(vertical, Input.GetAxisRaw("Vertical"), Time.deltaTime * inputSpeed);

			}
			else
			{

				vertical = Mathf.MoveTowards(vertical, Input.GetAxisRaw("Vertical"), Time.deltaTime * inputSpeed);
			}
		}
		else
		{
			// After victory, input is ignored and both values ease to zero at 0.35 per second;
			// from 1 that takes about 2.9 s.
			horizontal=Mathf.MoveTowards(horizontal,0,Time.deltaTime*0.35f);
			vertical=Mathf.MoveTowards(vertical,0,Time.deltaTime*0.35f);
		}
		// Turn values keep following raw input even after victory, at rotationInputSpeed.
		rotationHorizontal = Mathf.MoveTowards(rotationHorizontal, Input.GetAxisRaw("Horizontal"), Time.deltaTime * rotationInputSpeed);
		rotationVertical = Mathf.MoveTowards(rotationVertical, Input.GetAxisRaw("Vertical"), Time.deltaTime * rotationInputSpeed);


		rotationDir = (v * rotationVertical + h * rotationHorizontal);
		move = (v * vertical + h * horizontal);

		if(move.magnitude>0.1f && dead==false)
		{

			Quaternion targetRotation = Quaternion.LookRotation(move);
			// Turns at most rotateSpeed times deltaTime degrees per frame toward the move
			// direction; skipped while dead or when the move is near zero.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, Time.deltaTime * rotateSpeed);
		}

		

		// Clamped after the rotation step. A diagonal with horizontal 1 and vertical 1 has a
		// length of about 1.41 and is scaled to 1.
		if (move.magnitude > 1f)
		{
			move.Normalize();
		}
		setAnimatorValues();

	}

	private void setAnimatorValues()
	{
		// Forward is the part of the move along the character's facing, times 100: full input
		// straight ahead gives 100, sideways gives 0. A damp time of 0 applies it at once.
		anim.SetFloat("Forward",transform.InverseTransformDirection(move).z * 100f, 0f, Time.deltaTime);


		// The signed angle in degrees, from -180 to 180, from the character's facing to the turn
		// input around world up.
		float turnValue = Vector3.SignedAngle(transform.forward, rotationDir, Vector3.up);

		// With little turn input, TurnAngle is not written and keeps its last value; otherwise it
		// is damped over 0.5 s.
		if (rotationDir.magnitude > .1f)
		{
			anim.SetFloat("TurnAngle", turnValue, 0.5f, Time.deltaTime);
		}

	}

	private void FixedUpdate()
	{
		// Runs every physics step, including while alive, so enableRagdoll has current bone
		// velocities to hand over.
		calculateBoneVelocity();
	}

	public void enableRagdoll(string cause)
	{
		// Ignored while dead, in god mode, or within 0.5 s after a respawn.
		if(dead || godMode || Time.time<spawnTime+0.5f)
        {
            return;
        }

        if(blurObject)
        {
            blurObject.startBlur();
        }

		deathTime=Time.time;

        // An unknown cause leaves the message empty.
        string message=string.Empty;
        if(cause=="default")
        {
            message="Try not to walk into obstacles";
        }
        else if(cause=="segway")
        {
            message="Make way for the hover board";
        }
        else if(cause=="water")
        {
            message="Tampering with a public water system is a federal offense";
        }
        else if(cause=="outofbounds")
        {
            message="Try to stay on the road";
        }
        else if(cause=="fall")
        {
            message="Watch your step";
        }
        else if(cause=="car")
        {
            message="Don't try to wrestle a car";
        }   
        else if(cause=="garbage")
        {
            message="Garbage day";
        }      
        settingsManager.deathCount++;
        gameplayText.textManager.fadeInText(message);
		dead = true;
		anim.enabled = false;
        soundEngine.soundMaster.playClipAt(transform.position,anim.GetBoneTransform(HumanBodyBones.Head).transform,"death");
		// Each bone takes over its tracked velocity times extraRagdollForce, raised to at least 1:
		// a value of 0 keeps the motion as it is, while 3 triples it.
		for (int i = 0; i < joints.Count; i++)
		{
			joints[i].isKinematic = false;
			joints[i].velocity = jointVelocities[i] * Mathf.Clamp(extraRagdollForce,1,Mathf.Infinity);
		}
		// The root body goes kinematic and its collider is disabled, so only the bone bodies move
		// and collide.
		rb.isKinematic=true;
		GetComponent<Collider>().enabled = false;
	}

	private void OnAnimatorMove()
	{
		// Turns this frame's root motion into a velocity, taking y from the Rigidbody so gravity
		// still acts. A zero deltaTime can give NaN, and such frames are skipped.
		Vector3 velocity = anim.deltaPosition / Time.deltaTime;

		velocity.y = rb.velocity.y;
		if (!float.IsNaN(velocity.x) && !float.IsNaN(velocity.z))
		{

			rb.velocity = velocity;
		}
	}


    private void OnCollisionEnter(Collision collision) 
    {
        // Every "damage" collision plays the impact clip, then the other object's components pick
        // the death cause; a bicycleGuy is also sent into its own ragdoll.
        if(collision.gameObject.tag=="damage")
        {
            soundEngine.soundMaster.playClipAt(transform.position,null,"segway");
            if(collision.gameObject.GetComponent<bicycleGuy>())
            {
                collision.gameObject.GetComponent<bicycleGuy>().enableRagdoll();
                soundEngine.soundMaster.playClipAt(transform.position,null,"segway");
                enableRagdoll("segway");
            }
            else if(collision.gameObject.GetComponent<car>())
            {
                soundEngine.soundMaster.playClipAt(transform.position,null,"segway");
                enableRagdoll("car");
            }
            else if(collision.gameObject.GetComponent<soundObject>())
            {
                if(collision.gameObject.GetComponent<soundObject>().type==soundObject.objectType.Garbage)
                {
                    enableRagdoll("garbage");  
                }
                else
                {
                    enableRagdoll("default");  
                }
            }
            else
            {
                enableRagdoll("default");
            }
  
        }
    }

    private void OnTriggerEnter(Collider other) 
    {
        if(other.tag=="damage")
        {
            enableRagdoll("outofbounds");
            soundEngine.soundMaster.playClipAt(transform.position,null,"segway");
        }     
        else if(other.tag=="water")
        {
            if(dead==false)
            {
                soundEngine.soundMaster.playClipAt(transform.position,null,"segway");
            }
            enableRagdoll("water");
            // The hips body is pushed along the trigger's forward with an impulse of 75, even when
            // the player was already dead.
            anim.GetBoneTransform(HumanBodyBones.Hips).GetComponent<Rigidbody>().AddForce(other.transform.forward.normalized*75,ForceMode.Impulse);
        }  
        else if(other.tag=="victory")
        {
            soundEngine.soundMaster.playClipAt(transform.position,transform,"relief");
            // Destroying the trigger makes the victory fire once. godMode then blocks every later
            // enableRagdoll, and victory makes Update ease input to zero.
            Destroy(other.gameObject);
            godMode=true;
            victory=true;
            if(blurObject)
            {
                blurObject.startBlur();
            }
            fadeToBlack.screenFader.FadeIn();
        }     
    }

    private void calculateBoneVelocity()
    {
        for (int i = 0; i < jointVelocities.Count; i++)
        {
            // Inside FixedUpdate, Time.deltaTime equals the fixed step, so a bone moving 0.02
            // units in a 0.02 s step reads as 1 unit per second.
            jointVelocities[i] = (joints[i].transform.position - previousJointPositions[i]) / Time.deltaTime;
            previousJointPositions[i] = joints[i].transform.position;
        }
    }

    protected void initializeBones()
    {
        
        joints=new List<Rigidbody>();
        // GetComponentsInChildren includes this object's own Rigidbody, which is left out by
        // comparing names; any child named like this object is left out too.
        foreach (Rigidbody r in this.GetComponentsInChildren<Rigidbody>())
        {
            if (r.name != this.gameObject.name)
            {
                joints.Add(r);
                // Kinematic, so the animator moves the bones until enableRagdoll releases them.
                r.isKinematic=true;
            }
        }

		jointVelocities = new List<Vector3>();
        for (int i = 0; i < joints.Count; i++)
        {
            jointVelocities.Add(Vector3.zero);
        }

        previousJointPositions = new List<Vector3>();
        for (int i = 0; i < joints.Count; i++)
        {
            previousJointPositions.Add(Vector3.zero);
        }
    }

    /// <summary>
    /// Keeps the bones kinematic and still but turns their collisions back on; it does not release
    /// the ragdoll.
    /// </summary>
    void activateJoints()
    {
        for(int i=0;i<joints.Count;i++)
        {
			joints[i].isKinematic=true;
			joints[i].Sleep();
			joints[i].velocity=Vector3.zero;
            joints[i].detectCollisions=true;
        }
    }
}
