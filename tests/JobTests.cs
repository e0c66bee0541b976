/*
 * Drives a freshly built level through input, contacts and elapsed time, then checks one game
 * behaviour per test by what it leaves behind: transforms, body velocities, animator parameters,
 * screen text and colour, depth-of-field values and the clip names in PlayerLoop.sounds. Most
 * tests begin from Start; those that must see the first seconds or the ragdoll builder call
 * Level.Build directly. Physics.Contact and Physics.ParticleHit play the part of collisions and
 * particle hits, Input sets keys and axes, and Run and Frame advance time. Because
 * settingsManager.deathCount and PlayerLoop.sounds are static, checks read them relative to the
 * test's own start.
 */
using Cinemachine;
using UnityEngine;
using Xunit;

// The level and the stand-in's player loop are one scene shared by all tests: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of the game, each through the example's level and the stand-in's player loop.</summary>
public class JobTests
{
    /// <summary>The level, one second in: past the start's 0.5 s of immunity, the sounds so far cleared.</summary>
    internal static Level Start()
    {
        Level level = Level.Build();
        level.Run(1f);
        // Clearing here means later sound assertions see only what the test itself caused, so
        // exact lists such as { "footstep", "footstep" } can be compared.
        PlayerLoop.sounds.Clear();
        return level;
    }

    /// <summary>
    /// Uses a 0.01 distance tolerance: a forward of (0.999, 0, 0.005) is about 0.005 from
    /// Vector3.right and passes.
    /// </summary>
    internal static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, got {actual}");
    }

    /// <summary>
    /// One frame is run so the key press is read in that frame; RuleTests expects a press within
    /// 0.65 s of death to be ignored.
    /// </summary>
    internal static void PressSpace(Level level)
    {
        Input.PressKey(KeyCode.Space);
        level.Frame();
    }

    [Fact]
    public void Walk_turns_the_player_toward_the_keys_and_moves_him_by_root_motion()
    {
        Level level = Start();
        // The axis stays held until reset, so the whole second of Run walks forward.
        Input.SetAxis("Vertical", 1);
        level.Run(1f);
        // Forward is compared to one decimal place, and root motion must carry the player 1.2 to
        // 1.5 units along z in that second.
        Assert.Equal(100f, level.anim.GetFloat("Forward"), 1);
        Assert.InRange(level.player.transform.position.z, 1.2f, 1.5f);
        Assert.Contains("footstep", PlayerLoop.sounds);

        Input.SetAxis("Vertical", 0);
        // Only the horizontal axis is held now, so the turn goes toward +x: TurnAngle is positive
        // after 0.1 s and the facing reaches Vector3.right a second later.
        Input.SetAxis("Horizontal", 1);
        level.Run(0.1f);
        Assert.True(level.anim.GetFloat("TurnAngle") > 0f);
        level.Run(1f);
        Near(Vector3.right, level.player.transform.forward);

        Rigidbody body = level.player.GetComponent<Rigidbody>();
        // A falling velocity checks that root motion sets only the horizontal part: y must stay -2
        // while x becomes the frame's deltaPosition.x over frameTime, e.g. 0.02 units in a 1/60 s
        // frame gives 1.2 units/s.
        body.velocity = new Vector3(0, -2, 0);
        level.Frame();
        Assert.Equal(-2f, body.velocity.y);
        Assert.Equal(level.anim.deltaPosition.x / PlayerLoop.frameTime, body.velocity.x, 3);
    }

    [Fact]
    public void Die_a_car_hitting_the_player_ragdolls_him_with_its_message()
    {
        Level level = Start();
        // Read before dying, since the count persists across tests and only the increase is
        // checked.
        int deaths = settingsManager.deathCount;
        Input.SetAxis("Vertical", 1);
        level.Run(1f);

        Physics.Contact(level.body, level.car.GetComponent<Collider>());
        // 1.2 s lets the death text, blur and sound appear after the contact.
        level.Run(1.2f);

        Assert.True(level.player.Dead);
        Assert.False(level.anim.enabled);
        Assert.False(level.body.enabled);
        Assert.False(level.Bone(HumanBodyBones.Hips).isKinematic);
        // The hips are expected to carry walkRate times extraRagdollForce along +z, the direction
        // the player was walking.
        Near(new Vector3(0, 0, Level.walkRate * level.player.extraRagdollForce), level.Bone(HumanBodyBones.Hips).velocity);
        Assert.Equal("Don't try to wrestle a car", level.screenText.text);
        Assert.Equal(1f, level.screenText.color.a);
        Assert.Equal(deaths + 1, settingsManager.deathCount);
        Assert.Contains("death", PlayerLoop.sounds);
        Assert.True(level.depthOfField.enabled.value);
        // A focus distance below 3 means the blur has started moving in from its resting 3.
        Assert.True(level.depthOfField.focusDistance.value < 3f);
    }

    [Fact]
    public void Win_without_a_blur_object_still_fades_to_black()
    {
        Level level = Start();
        // With no blur object the fade is still expected to reach pure black within 2.1 s.
        level.player.blurObject = null;
        Physics.Contact(level.body, level.goal);
        level.Run(2.1f);
        Assert.Equal(Color.black, level.screenFade.color);
    }

    [Fact]
    public void Restart_puts_the_level_back_then_turns_bone_collisions_and_camera_damping_on()
    {
        Level level = Start();
        Vector3 carStart = level.car.transform.position;
        // Starting the car and the crates before dying gives Restart moved objects to put back.
        Physics.Contact(level.body, level.carZone);
        Physics.Contact(level.body, level.pushZone);
        level.Run(0.5f);
        Physics.Contact(level.body, level.car.GetComponent<Collider>());
        level.Run(1f);

        // One second dead is past the 0.65 s in which Space is ignored.
        PressSpace(level);
        Assert.False(level.player.Dead);
        Assert.True(level.anim.enabled);
        Assert.True(level.body.enabled);
        Assert.False(level.player.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal("", level.screenText.text);
        Assert.False(level.depthOfField.enabled.value);
        Near(Vector3.zero, level.player.transform.position);
        Near(carStart, level.car.transform.position);
        // Crate 0 must be back at its start, (-4, 0.5, 4), and frozen again.
        Near(new Vector3(-4, 0.5f, 4), level.crates[0].transform.position);
        Assert.True(level.crates[0].isKinematic);
        Assert.True(level.carZone.enabled);
        // Right after the restart the bones are frozen with collisions off and the camera has no z
        // damping.
        Rigidbody hips = level.Bone(HumanBodyBones.Hips);
        Assert.True(hips.isKinematic);
        Assert.False(hips.detectCollisions);
        Assert.Equal(0f, level.transposer.m_ZDamping);

        // Bone collisions return between 0.5 and 0.55 s after restart, and damping returns to 1
        // only after a further 0.5 s.
        level.Run(0.55f);
        Assert.True(hips.detectCollisions);
        Assert.Equal(0f, level.transposer.m_ZDamping);
        level.Run(0.5f);
        Assert.Equal(1f, level.transposer.m_ZDamping);
        // The car stays put, so restart does not set it driving again.
        Near(carStart, level.car.transform.position);
    }

    [Fact]
    public void Win_the_goal_plays_relief_makes_the_player_immune_and_fades_to_black()
    {
        Level level = Start();
        Input.SetAxis("Vertical", 1);
        level.Run(1f);
        Physics.Contact(level.body, level.goal);
        // Victory and the relief sound happen on the contact itself, before any frame runs.
        Assert.True(level.player.Victory);
        Assert.Contains("relief", PlayerLoop.sounds);
        level.Run(1f);
        // The goal object is destroyed: Unity's object-to-bool conversion gives false.
        Assert.False(level.goal);
        // After winning, Forward settles near 65 even though the player still holds forward.
        Assert.Equal(65f, level.anim.GetFloat("Forward"), 0);

        // A car death after victory must be ignored.
        level.player.enableRagdoll("car");
        Assert.False(level.player.Dead);
        level.Run(1.1f);
        Assert.Equal(Color.black, level.screenFade.color);
        Assert.True(level.depthOfField.enabled.value);
        Assert.True(level.depthOfField.focusDistance.value < 3f);
    }

    [Fact]
    public void Build_a_ragdoll_on_the_humanoid_bones_and_remove_the_builder()
    {
        // Built without Start, so no frame has run and the ragdoll builder is still on the player.
        Level level = Level.Build();
        makeRagdoll builder = level.player.GetComponent<makeRagdoll>();
        // Before the first frame the builder does not report its animator as found.
        Assert.False(builder.foundAnimator());
        // Frozen first so the test can see the builder unfreeze the root body.
        level.player.GetComponent<Rigidbody>().isKinematic = true;
        level.Frame();

        Transform hips = level.anim.GetBoneTransform(HumanBodyBones.Hips);
        // 3.125 is also the mass that RuleTests divides the water force by.
        Assert.Equal(3.125f, hips.GetComponent<Rigidbody>().mass);
        Assert.NotNull(hips.GetComponent<BoxCollider>());
        // The hips carry no joint, being the root of the chain; the knee joint links to the upper
        // leg body, and ten joints exist in all.
        Assert.Null(hips.GetComponent<CharacterJoint>());
        CharacterJoint knee = level.anim.GetBoneTransform(HumanBodyBones.LeftLowerLeg).GetComponent<CharacterJoint>();
        Assert.Same(level.Bone(HumanBodyBones.LeftUpperLeg), knee.connectedBody);
        Assert.NotNull(level.anim.GetBoneTransform(HumanBodyBones.Head).GetComponent<SphereCollider>());
        Assert.Equal(10, level.player.GetComponentsInChildren<CharacterJoint>().Length);
        Assert.False(level.player.GetComponent<Rigidbody>().isKinematic);
        // The builder removes itself after one frame, yet the test still holds it and can call it.
        Assert.Null(level.player.GetComponent<makeRagdoll>());

        Assert.True(builder.foundAnimator());
        level.anim.avatar = null;
        // Clearing either the avatar or the controller makes foundAnimator false again.
        Assert.False(builder.foundAnimator());
        level.anim.avatar = new Avatar();
        level.anim.runtimeAnimatorController = null;
        Assert.False(builder.foundAnimator());
    }

    [Fact]
    public void Footsteps_ground_within_dropLimit_plays_a_footstep()
    {
        Level level = Start();
        // Both feet are on level street, so each check plays a footstep and the player neither
        // falls nor stops the foot checks.
        level.feet.checkLeg("left");
        level.feet.checkLeg("right");
        Assert.Equal(new[] { "footstep", "footstep" }, PlayerLoop.sounds);
        Assert.False(level.player.Dead);
        Assert.True(level.feet.enabled);
    }

    [Fact]
    public void Cyclist_rides_his_waypoints_once_started_and_Restart_puts_him_back()
    {
        Level level = Start();
        Vector3 start = level.cyclist.transform.position;
        Transform hips = level.cyclist.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips);
        Vector3 hipsStart = hips.position;
        // The zone disables itself on the first contact and plays only the bicycle sound.
        Physics.Contact(level.body, level.cyclistZone);
        Assert.False(level.cyclistZone.enabled);
        Assert.Equal(new[] { "bicycle" }, PlayerLoop.sounds);

        level.Run(1f);
        // After one second of riding the cyclist is near x = 4, and his upper arm moves faster
        // than 1 unit/s toward his left.
        Assert.InRange(level.cyclist.transform.position.x, 3.8f, 4.2f);
        Rigidbody arm = level.cyclist.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.LeftUpperArm).GetComponent<Rigidbody>();
        Assert.True(Vector3.Dot(arm.velocity, -level.cyclist.transform.right) > 1f);
        // Four more seconds bring him to a stop within 0.1 of (-8, 0, 12); a further second
        // changes neither his position nor the arm's velocity.
        level.Run(4f);
        Vector3 stopped = level.cyclist.transform.position;
        Assert.InRange(Vector3.Distance(new Vector3(-8, 0, 12), stopped), 0f, 0.1f);
        Vector3 armVelocity = arm.velocity;
        level.Run(1f);
        Assert.Equal(stopped, level.cyclist.transform.position);
        Assert.Equal(armVelocity, arm.velocity);

        // Hitting the player ragdolls the cyclist at once: scream, animator and collider off, and
        // his own death message.
        Physics.Contact(level.body, level.cyclist.GetComponent<Collider>());
        Assert.Contains("wilhelm", PlayerLoop.sounds);
        Assert.False(level.cyclist.GetComponent<Animator>().enabled);
        Assert.False(level.cyclist.GetComponent<Collider>().enabled);
        Assert.Equal("Make way for the hover board", level.screenText.text);

        level.Run(1f);
        // Restart returns the cyclist and his hips to where they began, re-enables him and his
        // zone, and silences his audio.
        PressSpace(level);
        Near(start, level.cyclist.transform.position);
        Near(hipsStart, hips.position);
        Assert.True(level.cyclist.GetComponent<Collider>().enabled);
        Assert.True(level.cyclist.GetComponent<Animator>().enabled);
        Assert.True(level.cyclistZone.enabled);
        Assert.False(level.cyclist.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void Car_eases_up_to_speed_towards_its_target_with_its_sounds_and_Restart_stops_it()
    {
        Level level = Start();
        AudioSource engine = level.car.GetComponent<AudioSource>();
        Physics.Contact(level.body, level.carZone);
        Assert.False(level.carZone.enabled);
        // Engine first, then carstart, in that order.
        Assert.Equal(new[] { "engine", "carstart" }, PlayerLoop.sounds);
        Assert.True(engine.isPlaying);

        level.Run(0.5f);
        // The car is near x = -8 at 0.5 s and x = -4 at 1 s, covering 4 units in that half second,
        // about 8 units/s.
        Assert.InRange(level.car.transform.position.x, -8.1f, -7.9f);
        level.Run(0.5f);
        Assert.InRange(level.car.transform.position.x, -4.1f, -3.9f);
        level.Run(2f);
        // It ends at (9.93, 0.75, 7), then plays carstop and stops the engine.
        Near(new Vector3(9.93f, 0.75f, 7), level.car.transform.position);
        Assert.Contains("carstop", PlayerLoop.sounds);
        Assert.False(engine.isPlaying);

        level.car.transform.position = new Vector3(-10, 0.75f, 7);
        // Driving again from x = -10 and restarting mid-drive must leave the car frozen and
        // silent.
        level.car.Activate();
        level.Run(0.5f);
        level.car.Restart();
        Vector3 stopped = level.car.transform.position;
        level.Run(1f);
        Assert.Equal(stopped, level.car.transform.position);
        Assert.False(engine.isPlaying);
    }

    [Fact]
    public void Push_frees_the_bodies_and_pushes_them_once_and_Restart_freezes_them()
    {
        Level level = Start();
        Physics.Contact(level.body, level.pushZone);
        Assert.False(level.pushZone.enabled);
        Rigidbody crate = level.crates[1];
        Assert.False(crate.isKinematic);
        // Crate 1 gets force along (-1, 0, 1) normalized, so each nonzero component is about 0.707
        // of force.
        Near(new Vector3(-1, 0, 1).normalized * level.push.force, crate.velocity);
        level.Run(0.5f);
        // After 0.5 s it should sit at its start (-4, 0.5, 5) plus half its velocity, a
        // straight-line drift.
        Near(new Vector3(-4, 0.5f, 5) + crate.velocity * 0.5f, crate.transform.position);

        // Restart refreezes the crates and re-arms the zone.
        level.push.Restart();
        Assert.True(crate.isKinematic);
        Assert.True(level.pushZone.enabled);
    }

    [Fact]
    public void Camera_offset_blends_to_the_trigger_offset_with_the_brain_on_LateUpdate_meanwhile()
    {
        Level level = Start();
        // The resting follow offset is (0, 4, 6) before the trigger.
        Near(new Vector3(0, 4, 6), level.transposer.m_FollowOffset);
        Physics.Contact(level.body, level.cameraZone);
        level.Run(0.5f);
        // The blend takes its first step when it starts, then one a frame.
        Near(Vector3.Lerp(new Vector3(0, 4, 6), new Vector3(0, 3, -5), 31f / 60f), level.transposer.m_FollowOffset);
        // While blending the brain updates on LateUpdate; once the blend ends, after 1.05 s, the
        // offset reaches (0, 3, -5) and the brain is back on FixedUpdate.
        Assert.Equal(CinemachineBrain.UpdateMethod.LateUpdate, level.brain.m_UpdateMethod);
        level.Run(0.55f);
        Near(new Vector3(0, 3, -5), level.transposer.m_FollowOffset);
        Assert.Equal(CinemachineBrain.UpdateMethod.FixedUpdate, level.brain.m_UpdateMethod);
    }

    [Fact]
    public void Drunk_vision_blurs_in_random_episodes_from_focus_3_to_0_and_back()
    {
        Level level = Level.Build();
        // Equal bounds make the interval exactly 8 s, so the episode timing is predictable.
        level.vision.minInterval = level.vision.maxInterval = 8f;
        level.Run(7.9f);
        Assert.False(level.depthOfField.enabled.value);
        Assert.Equal(3f, level.depthOfField.focusDistance.value);
        // By 11 s the blur is on with focus near 0; by 14.1 s it is off and the focus is back at
        // 3.
        level.Run(3.1f);
        Assert.True(level.depthOfField.enabled.value);
        Assert.InRange(level.depthOfField.focusDistance.value, 0f, 0.1f);
        level.Run(3.1f);
        Assert.False(level.depthOfField.enabled.value);
        Assert.Equal(3f, level.depthOfField.focusDistance.value, 3);
    }

    [Fact]
    public void Fire_post_jet_alternates_on_with_a_late_collider_and_off_with_the_end_sound()
    {
        Level level = Level.Build();
        ParticleSystem jet = level.firePost.GetComponent<ParticleSystem>();
        // At 1.1 s the flame plays with its loop sound but its collider is still off; it turns on
        // by 1.6 s.
        level.Run(1.1f);
        Assert.True(jet.isPlaying);
        Assert.True(level.firePost.loopSound.isPlaying);
        Assert.False(level.jet.enabled);
        level.Run(0.5f);
        Assert.True(level.jet.enabled);
        // By 3.1 s the jet, collider and loop sound are all off.
        level.Run(1.5f);
        Assert.False(jet.isPlaying);
        Assert.False(level.jet.enabled);
        Assert.False(level.firePost.loopSound.isPlaying);
        // FindAll keeps only the fire clips, in the order they played.
        Assert.Equal(new[] { "fire", "fire end" }, PlayerLoop.sounds.FindAll(s => s.StartsWith("fire")));
        level.Run(2f);
        // Two seconds later the jet is on again, so the cycle repeats.
        Assert.True(jet.isPlaying);
    }

    [Fact]
    public void Puke_and_burp_burps_about_every_burpInterval_and_pukes_at_random_intervals()
    {
        Level level = Level.Build();
        // Over 20 s the ranges allow for the random timing: 3 to 6 burps and 1 or 2 vomits.
        level.Run(20f);
        Assert.InRange(PlayerLoop.sounds.FindAll(s => s == "burp").Count, 3, 6);
        Assert.InRange(PlayerLoop.sounds.FindAll(s => s == "vomit").Count, 1, 2);
    }

    [Fact]
    public void Extinguish_particles_hitting_a_fire_put_it_out()
    {
        Level level = Start();
        // A hit on the garbage leaves the fire burning, a hit on the fire puts it out, and a
        // second hit changes nothing.
        Physics.ParticleHit(level.hose, level.garbage);
        Assert.True(level.fire.fireParticleSystem.isPlaying);
        Physics.ParticleHit(level.hose, level.fire.GetComponent<Collider>());
        Assert.False(level.fire.fireParticleSystem.isPlaying);
        Physics.ParticleHit(level.hose, level.fire.GetComponent<Collider>());
        Assert.False(level.fire.fireParticleSystem.isPlaying);
    }

    [Fact]
    public void Decal_removes_itself_lifeTime_seconds_after_it_spawns()
    {
        Level level = Level.Build();
        // Present at 3.95 s and gone by 4.05 s, so the decal lives about four seconds.
        level.Run(3.95f);
        Assert.True(level.decal);
        level.Run(0.1f);
        Assert.False(level.decal);
    }

    [Fact]
    public void Sounds_a_named_clip_plays_at_a_point_follows_its_parent_and_is_removed_at_its_end()
    {
        Level level = Start();
        // The clip is placed at (1, 2, 3) under the car and looked up by its clip name among the
        // car's audio sources.
        soundEngine.soundMaster.playClipAt(new Vector3(1, 2, 3), level.car.transform, "wilhelm");
        AudioSource sound = System.Array.Find(level.car.GetComponentsInChildren<AudioSource>(), s => s.clip.name == "wilhelm");
        Assert.True(sound.isPlaying);
        Near(new Vector3(1, 2, 3), sound.transform.position);
        // Raising the car by one raises the sound with it, to (1, 3, 3).
        level.car.transform.position += Vector3.up;
        Near(new Vector3(1, 3, 3), sound.transform.position);
        level.Run(1.05f);
        // Destroyed after its clip ends, so Unity's object-to-bool conversion is false.
        Assert.False(sound);
    }
}
