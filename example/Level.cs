// The example's level: the objects of one small street as a scene of the game would hold them, with
// the scripts' fields set as the scene sets them, and the host's part of each frame: the walk
// animation's root motion and footstep events, and the contacts of the player's body. Models, clips
// and profiles are blank placeholders. The street runs along +z; the camera looks along it.
using System.Collections.Generic;
using System.Reflection;
using Cinemachine;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Load builds every object through the Make, Box, Solid and Zone helpers and keeps the pieces the
/// example reads in public fields. Solid and Zone also record each box in boxes, and Frame tests
/// the player's capsule centre against just those boxes, calling Physics.Contact once each time the
/// body comes within reach of one. Frame also sets the animator's root motion from Forward before
/// PlayerLoop.Step, then raises footstep checks in turn. Run repeats Frame for a span of seconds.
/// Build is the only way to get a level, and it resets PlayerLoop before Load.
/// </summary>
public class Level
{
    /// <summary>Metres per second that the walk animation moves the player at Forward 100.</summary>
    public const float walkRate = 1.5f;
    /// <summary>Seconds between the walk animation's footstep events.</summary>
    public const float stepTime = 0.5f;

    public playerController player;
    public Animator anim;
    public CapsuleCollider body;
    public footDetector feet;
    public pukeEngine puker;
    public BoxCollider street;
    public CinemachineTransposer transposer;
    public CinemachineBrain brain;
    public drunkVision vision;
    public DepthOfField depthOfField;
    public Text screenText;
    public Image screenFade;
    public car car;
    public bicycleGuy cyclist;
    public activateRigidbody push;
    public Rigidbody[] crates;
    public firePost firePost;
    public ExtinguishableFire fire;
    public ParticleSystem hose;
    public GameObject decal;
    public BoxCollider cameraZone, carZone, cyclistZone, pushZone, garbage, water, outOfBounds, goal, jet;

    /// <summary>
    /// Every box made by Solid or Zone, in the order Load made them; Frame tests the player against
    /// these boxes and no others, so the street, crates and fire are never reported.
    /// </summary>
    readonly List<BoxCollider> boxes = new List<BoxCollider>();
    /// <summary>
    /// Boxes the body is within reach of now; a box gives a second contact only after the body has
    /// left it, or it was disabled or destroyed, and the body came back.
    /// </summary>
    readonly HashSet<BoxCollider> touching = new HashSet<BoxCollider>();
    /// <summary>
    /// Seconds since the last footstep event; it keeps counting while the player stands still.
    /// </summary>
    float stepTimer;
    /// <summary>
    /// The foot that stepped last; it is flipped before each event, so the first event after Build
    /// is the left foot.
    /// </summary>
    bool leftStep;

    /// <summary>Loads the level afresh, as Unity loads a scene.</summary>
    public static Level Build()
    {
        // Reset comes before Load, so the objects Load makes are created after the reset.
        PlayerLoop.Reset();
        Level level = new Level();
        level.Load();
        return level;
    }

    /// <summary>
    /// The sections run in a set order because later ones use fields set by earlier ones: vision is
    /// made before the player gets it as blurObject, and player and anim exist before each bone and
    /// vision are given the player.
    /// </summary>
    void Load()
    {
        // Both cameras start 4 m up and 6 m back from the origin, and only the main one carries
        // the MainCamera tag.
        GameObject mainCamera = Make("Main Camera", new Vector3(0, 4, -6), "MainCamera");
        mainCamera.AddComponent<Camera>();
        brain = mainCamera.AddComponent<CinemachineBrain>();
        GameObject virtualCamera = Make("Virtual Camera", new Vector3(0, 4, -6));
        CinemachineVirtualCamera vCam = virtualCamera.AddComponent<CinemachineVirtualCamera>();
        // This is the virtual camera's own transposer, kept so the example can read its follow
        // offset and damping.
        transposer = vCam.GetCinemachineComponent<CinemachineTransposer>();
        virtualCamera.AddComponent<cameraController>();

        GameObject post = Make("Post Processing", Vector3.zero);
        PostProcessVolume volume = post.AddComponent<PostProcessVolume>();
        // The volume gets a fresh profile with DepthOfField added, and depthOfField keeps those
        // settings so the example can print its focus and whether it is on.
        volume.sharedProfile = new PostProcessProfile();
        depthOfField = volume.sharedProfile.AddSettings<DepthOfField>();
        vision = post.AddComponent<drunkVision>();
        vision.volume = volume;
        vision.minInterval = 5;
        vision.maxInterval = 10;
        vision.changeTime = 2;

        soundEngine sounds = Make("Sound Master", Vector3.zero).AddComponent<soundEngine>();
        // soundEngine finds clips by comparing each clip's name to the name asked for, so these
        // strings are the names the scripts must use.
        string[] clipNames = { "footstep", "death", "segway", "wilhelm", "relief", "burp", "vomit", "carstart", "carstop" };
        sounds.clips = System.Array.ConvertAll(clipNames, Clip);

        GameObject textObject = Make("Gameplay Text", Vector3.zero);
        screenText = textObject.AddComponent<Text>();
        textObject.AddComponent<gameplayText>().text = screenText;
        GameObject fadeObject = Make("Fade", Vector3.zero);
        screenFade = fadeObject.AddComponent<Image>();
        // The fade image starts fully clear, so nothing covers the screen until fadeToBlack raises
        // its alpha.
        screenFade.color = Color.clear;
        fadeObject.AddComponent<fadeToBlack>().image = screenFade;

        // The street's top is at y 0: a box 1 m thick centred at y -0.5, 10 m wide (x -5 to 5) and
        // running from z -5 to 25. It is made with Box and not Solid, so Frame never reports it.
        street = Box(Make("Street", new Vector3(0, -0.5f, 10), layer: "ground"), new Vector3(10, 1, 30));

        GameObject playerObject = Make("Player", Vector3.zero, "Player");
        anim = Skeleton(playerObject);
        playerObject.AddComponent<Rigidbody>();
        body = playerObject.AddComponent<CapsuleCollider>();
        // Frame uses this centre, 1 m above the player's root, together with the 0.3 m radius as
        // the body's reach.
        body.center = new Vector3(0, 1, 0);
        body.radius = 0.3f;
        playerObject.AddComponent<makeRagdoll>();
        player = playerObject.AddComponent<playerController>();
        player.rotateSpeed = 540;
        player.extraRagdollForce = 1.5f;
        player.vCam = vCam;
        player.blurObject = vision;
        // Serialize sets these two by reflection, so it works whether or not the fields are
        // public.
        Serialize(player, "inputSpeed", 3f);
        Serialize(player, "rotationInputSpeed", 6f);
        feet = playerObject.AddComponent<footDetector>();
        feet.extraForce = 100;
        feet.dropLimit = 0.6f;
        puker = playerObject.AddComponent<pukeEngine>();
        puker.minPukeInterval = 8;
        puker.maxPukeInterval = 14;
        puker.burpInterval = 6;
        // Both systems sit 1.6 m up and 0.2 m forward and are parented to the player, so they move
        // with it. Neither one loops.
        puker.pukeSystem = Particles(Make("Puke", new Vector3(0, 1.6f, 0.2f), parent: playerObject.transform), 2f, false);
        puker.burpSystem = Particles(Make("Burp", new Vector3(0, 1.6f, 0.2f), parent: playerObject.transform), 0.5f, false);
        foreach (HumanBodyBones bone in System.Enum.GetValues(typeof(HumanBodyBones)))
        {
            anim.GetBoneTransform(bone).gameObject.AddComponent<bodyPartCollider>().player = player;
        }
        vision.player = player;

        // Every trigger zone is 10 m wide in x, so it spans the street, and 1 m deep in z. This
        // one covers z 1 to 2.
        cameraZone = Zone("Camera Trigger", new Vector3(0, 1, 1.5f), new Vector3(10, 2, 1));
        cameraTrigger blend = cameraZone.gameObject.AddComponent<cameraTrigger>();
        blend.offset = new Vector3(0, 3, -5);
        blend.blendTime = 1;

        // The bin is a solid box, not a trigger, tagged damage, standing on the left half of the
        // street at z 2.5 to 3.5.
        garbage = Solid(Make("Garbage Bin", new Vector3(-2.5f, 0.5f, 3), "damage"), Vector3.one);
        garbage.gameObject.AddComponent<soundObject>().type = soundObject.objectType.Garbage;
        // The hydrant zone covers x 3 to 4 and z -0.5 to 0.5, just right of the player's start.
        water = Zone("Hydrant", new Vector3(3.5f, 1, 0), new Vector3(1, 2, 1), "water");
        // This zone covers x -7 to -5, just past the street's left edge, along z -10 to 30.
        outOfBounds = Zone("Out Of Bounds", new Vector3(-6, 1, 10), new Vector3(2, 4, 40), "damage");

        GameObject carObject = Make("Car", new Vector3(-10, 0.75f, 7), "damage");
        Solid(carObject, new Vector3(4, 1.5f, 2));
        carObject.AddComponent<Rigidbody>().isKinematic = true;
        Sound(carObject, "engine");
        car = carObject.AddComponent<car>();
        car.targetPos = new Vector3(20, 0, 0);
        car.speed = 8;
        // The car trigger covers z 4 to 5. Walking along +z, the player crosses the camera trigger
        // (z 1 to 2) and the push trigger (z 2.7 to 3.7) before it.
        carZone = Zone("Car Trigger", new Vector3(0, 1, 4.5f), new Vector3(10, 2, 1));
        carZone.gameObject.AddComponent<carTrigger>().target = car;

        GameObject rider = Make("Cyclist", new Vector3(8, 0, 12), "damage");
        Skeleton(rider);
        // The cyclist faces -x, towards the street from x 8 on its right.
        rider.transform.rotation = Quaternion.LookRotation(new Vector3(-1, 0, 0));
        rider.AddComponent<Rigidbody>();
        // The centre is raised 0.9 m so the 1.8 m box stands on the ground from y 0 to 1.8 rather
        // than half below it.
        Solid(rider, new Vector3(1, 1.8f, 1)).center = new Vector3(0, 0.9f, 0);
        Sound(rider, "bicycle");
        rider.AddComponent<makeRagdoll>();
        cyclist = rider.AddComponent<bicycleGuy>();
        cyclist.wayPoints = new[] { new Vector3(0, 0, 6), new Vector3(0, 0, 16) };
        cyclist.moveSpeed = 4;
        cyclist.rotateSpeed = 90;
        // The cyclist trigger covers z 9.5 to 10.5.
        cyclistZone = Zone("Cyclist Trigger", new Vector3(0, 1, 10), new Vector3(10, 2, 1));
        cyclistZone.gameObject.AddComponent<bicycleActivator>().target = cyclist;

        crates = new Rigidbody[2];
        for (int i = 0; i < crates.Length; i++)
        {
            // The crates stand at x -4 and z 4 and 5 and stay kinematic until released. They use
            // Box, so Frame ignores them.
            GameObject crate = Make("Crate " + i, new Vector3(-4, 0.5f, 4 + i));
            Box(crate, Vector3.one);
            crates[i] = crate.AddComponent<Rigidbody>();
            crates[i].isKinematic = true;
        }
        pushZone = Zone("Push Trigger", new Vector3(0, 1, 3.2f), new Vector3(10, 2, 1));
        push = pushZone.gameObject.AddComponent<activateRigidbody>();
        push.bodies = crates;
        push.force = 4;
        push.direction = new Vector3(-1, 0, 1);

        // The goal covers z 19.5 to 20.5, past every other trigger on the street.
        goal = Zone("Goal", new Vector3(0, 1, 20), new Vector3(10, 2, 1), "victory");

        GameObject firePostObject = Make("Fire Post", new Vector3(4.5f, 1, 6));
        // The fire post's solid box is the jet: it is tagged damage and starts disabled, and
        // because Frame skips disabled boxes it can only be touched while something enables it.
        jet = Solid(firePostObject, new Vector3(1, 2, 1));
        jet.tag = "damage";
        jet.enabled = false;
        Particles(firePostObject, 5f, true);
        firePost = firePostObject.AddComponent<firePost>();
        firePost.loopSound = Sound(firePostObject, "fire");
        firePost.endSound = Sound(firePostObject, "fire end");
        firePost.endSound.loop = false;
        firePost.shootTime = 2;
        firePost.sleepTime = 2;
        firePost.timer = 1;

        GameObject fireObject = Make("Fire", new Vector3(-4, 0.5f, 24));
        Box(fireObject, Vector3.one);
        fire = fireObject.AddComponent<ExtinguishableFire>();
        fire.fireParticleSystem = Particles(fireObject, 5f, true);
        // Load starts only the fire's particles; the fire post's and the hose's are made but not
        // played here.
        fire.fireParticleSystem.Play();
        GameObject hoseObject = Make("Hose", new Vector3(-4, 1, 22));
        hose = Particles(hoseObject, 5f, true);
        hoseObject.AddComponent<ParticleCollision>();

        // The decal sits 1 cm above the street's top.
        decal = Make("Decal", new Vector3(1, 0.01f, 3));
        decal.AddComponent<DecalDestroyer>().lifeTime = 4;
    }

    /// <summary>One frame of the game with the host's part around it.</summary>
    public void Frame()
    {
        // The walk animation moves the root forward in proportion to Forward.
        anim.deltaPosition = player.transform.forward * (anim.GetFloat("Forward") / 100f * walkRate * PlayerLoop.frameTime);
        // The footstep and contact checks run after Step, so they see the position and enabled
        // flags that this frame's scripts left.
        PlayerLoop.Step();

        // The walk animation's footstep events, left and right in turn.
        stepTimer += PlayerLoop.frameTime;
        // An event needs the animator enabled, Forward above 10 and at least 0.5 s since the last
        // event. After a stop the timer has kept counting, so the first walking frame fires at
        // once.
        if (anim.enabled && anim.GetFloat("Forward") > 10f && stepTimer >= stepTime)
        {
            stepTimer = 0f;
            leftStep = !leftStep;
            // The foot flips even while feet is disabled; only the checkLeg call is skipped.
            if (feet.enabled)
            {
                feet.checkLeg(leftStep ? "left" : "right");
            }
        }

        // The player's body entering a box of the level: a trigger, or the car, cyclist, bin or jet.
        Vector3 point = player.transform.TransformPoint(body.center);
        // Inside treats each box as lined up with the world axes and ignores the box's rotation
        // and scale.
        foreach (BoxCollider box in boxes)
        {
            // A destroyed box tests false, and it counts as left, as does a disabled box or a
            // disabled body. Each of these clears the box from touching, so it can report again
            // later.
            if (box && box.enabled && body.enabled && Inside(box, point, body.radius))
            {
                // HashSet.Add is true only when the box was not already there, so staying inside
                // gives just one contact.
                if (touching.Add(box))
                {
                    Physics.Contact(body, box);
                }
            }
            else
            {
                touching.Remove(box);
            }
        }
    }

    /// <summary>The rigidbody that the ragdoll gave the player's bone.</summary>
    public Rigidbody Bone(HumanBodyBones bone)
    {
        // This gives null if no Rigidbody is on that bone yet.
        return anim.GetBoneTransform(bone).GetComponent<Rigidbody>();
    }

    public void Run(float seconds)
    {
        // Starting half a frame in keeps float drift from adding a frame. With 0.1 s frames,
        // Run(0.3f) steps at t 0.05, 0.15 and 0.25, which is three frames. Starting from 0 could
        // run a fourth if the sum landed just under 0.3.
        for (float t = PlayerLoop.frameTime / 2; t < seconds; t += PlayerLoop.frameTime)
        {
            Frame();
        }
    }

    static bool Inside(BoxCollider box, Vector3 point, float reach)
    {
        // The box is grown by reach on every side. A box 1 m wide at x 3.5 with reach 0.3 accepts
        // a centre with x from 2.7 to 4.3.
        Vector3 d = point - box.transform.TransformPoint(box.center);
        return Mathf.Abs(d.x) <= box.size.x / 2 + reach && Mathf.Abs(d.y) <= box.size.y / 2 + reach && Mathf.Abs(d.z) <= box.size.z / 2 + reach;
    }

    static GameObject Make(string name, Vector3 position, string tag = "Untagged", string layer = "Default", Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        go.layer = LayerMask.NameToLayer(layer);
        // The parent is set before the position, and the position is a world position, so a child
        // lands at the given world point whatever its parent's pose.
        go.transform.SetParent(parent);
        go.transform.position = position;
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    /// <summary>
    /// This is Box plus an entry in boxes, so Frame reports contacts with it.
    /// </summary>
    BoxCollider Solid(GameObject go, Vector3 size)
    {
        BoxCollider box = Box(go, size);
        boxes.Add(box);
        return box;
    }

    BoxCollider Zone(string name, Vector3 position, Vector3 size, string tag = "Untagged")
    {
        // Each zone gets its own new object, and its box is made a trigger after Solid has
        // registered it.
        BoxCollider box = Solid(Make(name, position, tag), size);
        box.isTrigger = true;
        return box;
    }

    static AudioClip Clip(string name)
    {
        // Each clip is one second long: 44100 samples of one channel at 44100 Hz.
        return AudioClip.Create(name, 44100, 1, 44100, false);
    }

    static AudioSource Sound(GameObject go, string clipName)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = Clip(clipName);
        // Sources loop by default; callers that want a single play turn loop off again, as Load
        // does for the fire post's end sound.
        source.loop = true;
        return source;
    }

    static ParticleSystem Particles(GameObject go, float duration, bool loop)
    {
        ParticleSystem system = go.AddComponent<ParticleSystem>();
        // main is a handle to the system's settings, so setting its fields changes the system
        // without assigning it back.
        ParticleSystem.MainModule main = system.main;
        main.duration = duration;
        main.loop = loop;
        return system;
    }

    /// <summary>A skeleton of placeholder bones on the ragdoll layer, named after the humanoid bones.</summary>
    static Animator Skeleton(GameObject root)
    {
        Animator animator = root.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController();
        animator.avatar = new Avatar();
        // Each offset is added to the parent's world position. The hips stand at 1 m, the lower
        // legs at 0.5 m, the head at 1.65 m and the lower arms 0.5 m out to each side at 1.55 m.
        Transform hips = Bone(root.transform, HumanBodyBones.Hips, 0, 1, 0);
        Bone(Bone(hips, HumanBodyBones.LeftUpperLeg, -0.1f, -0.05f, 0), HumanBodyBones.LeftLowerLeg, 0, -0.45f, 0);
        Bone(Bone(hips, HumanBodyBones.RightUpperLeg, 0.1f, -0.05f, 0), HumanBodyBones.RightLowerLeg, 0, -0.45f, 0);
        Transform spine = Bone(hips, HumanBodyBones.Spine, 0, 0.1f, 0);
        Bone(spine, HumanBodyBones.Head, 0, 0.55f, 0);
        Bone(Bone(spine, HumanBodyBones.LeftUpperArm, -0.2f, 0.45f, 0), HumanBodyBones.LeftLowerArm, -0.3f, 0, 0);
        Bone(Bone(spine, HumanBodyBones.RightUpperArm, 0.2f, 0.45f, 0), HumanBodyBones.RightLowerArm, 0.3f, 0, 0);
        return animator;
    }

    static Transform Bone(Transform parent, HumanBodyBones bone, float x, float y, float z)
    {
        // The object's name is the enum name, such as LeftUpperLeg.
        return Make(bone.ToString(), parent.position + new Vector3(x, y, z), layer: "ragdoll", parent: parent).transform;
    }

    /// <summary>Sets a serialized field, private ones too, as the scene's data does.</summary>
    static void Serialize(Object target, string field, object value)
    {
        // GetField gives null for a name the type does not declare, and the call then throws; the
        // value must also fit the field's type.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
