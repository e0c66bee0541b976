/*
 * Checks the edge cases the jobs depend on: each cause of death and its message, the windows in
 * which deaths and Space are ignored, one-shot triggers, falls, settings switches, overlapping
 * camera blends and blur episodes. The static import of JobTests supplies Start, Near and
 * PressSpace, so setup and restarts match those tests. Each test builds its own level and reads
 * its results from screen text, bodies, depth of field and PlayerLoop.sounds.
 */
using Cinemachine;
using UnityEngine;
using Xunit;
using static JobTests;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    [Theory]
    [InlineData("obstacle", "Try not to walk into obstacles")]
    [InlineData("garbage", "Garbage day")]
    [InlineData("other soundObject", "Try not to walk into obstacles")]
    [InlineData("out of bounds", "Try to stay on the road")]
    [InlineData("unknown", "")]
    public void Each_cause_of_death_gives_its_message_and_an_unknown_one_none(string cause, string message)
    {
        Level level = Start();
        // Turned on directly so the fire jet can serve as the obstacle without waiting for its
        // cycle.
        level.jet.enabled = true;
        // With the garbage's type set to Default, the garbage counts as an ordinary obstacle and
        // gives the obstacle message.
        if (cause == "other soundObject") level.garbage.GetComponent<soundObject>().type = soundObject.objectType.Default;
        if (cause == "unknown")
        {
            // No object carries this cause, so it is passed straight in; the player still dies,
            // with empty text.
            level.player.enableRagdoll("unknown");
        }
        else
        {
            Physics.Contact(level.body, cause == "obstacle" ? level.jet : cause == "out of bounds" ? level.outOfBounds : level.garbage);
        }
        Assert.True(level.player.Dead);
        Assert.Equal(message, level.screenText.text);
    }

    [Fact]
    public void A_bone_hit_by_the_cyclist_ragdolls_both_and_the_cyclist_only_once()
    {
        Level level = Start();
        Collider hips = level.anim.GetBoneTransform(HumanBodyBones.Hips).GetComponent<Collider>();
        Collider rider = level.cyclist.GetComponent<Collider>();
        // A bone collider touching the rider counts like the player's body.
        Physics.Contact(hips, rider);
        Assert.True(level.player.Dead);
        Assert.Equal("Make way for the hover board", level.screenText.text);
        Assert.False(level.cyclist.GetComponent<Animator>().enabled);

        // A second ragdoll call on the cyclist and a second bone contact must not repeat the
        // scream or replace the first message.
        level.cyclist.enableRagdoll();
        Physics.Contact(level.anim.GetBoneTransform(HumanBodyBones.Head).GetComponent<Collider>(), level.garbage);
        Assert.Single(PlayerLoop.sounds.FindAll(s => s == "wilhelm"));
        Assert.Equal("Make way for the hover board", level.screenText.text);
    }

    [Fact]
    public void Water_gives_its_message_and_pushes_the_hips_along_the_hydrants_forward()
    {
        Level level = Start();
        Physics.Contact(level.body, level.water);
        Assert.Equal("Tampering with a public water system is a federal offense", level.screenText.text);
        // A force of 75 on hips of mass 3.125 gives 24 units/s along the hydrant's forward.
        Near(level.water.transform.forward * 75f / 3.125f, level.Bone(HumanBodyBones.Hips).velocity);
    }

    [Fact]
    public void enableRagdoll_is_ignored_while_dead_within_half_a_second_of_respawn_and_after_victory()
    {
        Level level = Start();
        int deaths = settingsManager.deathCount;
        // The water call comes while dead, so it neither counts nor replaces the car message.
        level.player.enableRagdoll("car");
        level.player.enableRagdoll("water");
        Assert.Equal(deaths + 1, settingsManager.deathCount);
        Assert.Equal("Don't try to wrestle a car", level.screenText.text);

        level.Run(1f);
        PressSpace(level);
        // 0.45 s after respawn the call is ignored; at 0.55 s it kills.
        level.Run(0.45f);
        level.player.enableRagdoll("car");
        Assert.False(level.player.Dead);
        level.Run(0.1f);
        level.player.enableRagdoll("car");
        Assert.True(level.player.Dead);

        level.Run(1f);
        PressSpace(level);
        level.Run(1f);
        // After the goal the water contact must not kill, leaving exactly two deaths counted.
        Physics.Contact(level.body, level.goal);
        Physics.Contact(level.body, level.water);
        Assert.False(level.player.Dead);
        Assert.Equal(deaths + 2, settingsManager.deathCount);
    }

    [Fact]
    public void Space_is_ignored_within_0_65_seconds_of_death()
    {
        Level level = Start();
        level.player.enableRagdoll("default");
        // Space fails at 0.6 s after death and works at 0.65 s.
        level.Run(0.6f);
        PressSpace(level);
        Assert.True(level.player.Dead);
        level.Run(0.05f);
        PressSpace(level);
        Assert.False(level.player.Dead);
    }

    [Fact]
    public void One_shot_triggers_fire_once_for_the_player_alone_until_Restart()
    {
        Level level = Start();
        Collider crate = level.crates[0].GetComponent<Collider>();
        BoxCollider[] zones = { level.carZone, level.cyclistZone, level.pushZone };
        foreach (BoxCollider zone in zones)
        {
            // A crate entering a zone leaves it armed; the player's first contact disables it, so
            // the second plays nothing.
            Physics.Contact(crate, zone);
            Assert.True(zone.enabled);
            Physics.Contact(level.body, zone);
            Physics.Contact(level.body, zone);
            Assert.False(zone.enabled);
        }
        // The push zone adds no sound, so only the car and cyclist clips appear.
        Assert.Equal(new[] { "engine", "carstart", "bicycle" }, PlayerLoop.sounds);

        // A death and restart re-arm every zone.
        level.player.enableRagdoll("default");
        level.Run(1f);
        PressSpace(level);
        Assert.All(zones, zone => Assert.True(zone.enabled));
    }

    [Fact]
    public void checkLeg_falls_on_a_drop_beyond_dropLimit_or_with_no_ground_and_stops_checking()
    {
        Level level = Start();
        // Lowering the street 0.2 puts the ground beyond dropLimit: the footstep still plays, then
        // the fall and its message, and the foot checks stop.
        level.street.transform.position += Vector3.down * 0.2f;
        level.feet.checkLeg("right");
        Assert.Equal("footstep", PlayerLoop.sounds[0]);
        Assert.Equal("Watch your step", level.screenText.text);
        Assert.False(level.feet.enabled);

        // A fresh level; with the street collider off there is no ground, so walking plays no
        // footstep at all.
        level = Start();
        level.street.enabled = false;
        Input.SetAxis("Vertical", 1);
        level.Run(1f);
        Assert.DoesNotContain("footstep", PlayerLoop.sounds);
        Assert.Equal("Watch your step", level.screenText.text);
        Assert.False(level.feet.enabled);
    }

    [Fact]
    public void Settings_off_stop_burps_and_pukes_while_the_puke_loop_keeps_rescheduling()
    {
        Level level = Level.Build();
        // The finally block turns the static settings back on even if an assertion fails, so later
        // tests keep burps and pukes.
        settingsManager.burpingEnabled = settingsManager.pukingEnabled = false;
        try
        {
            level.Run(30f);
            Assert.DoesNotContain("burp", PlayerLoop.sounds);
            Assert.DoesNotContain("vomit", PlayerLoop.sounds);
        }
        finally
        {
            settingsManager.burpingEnabled = settingsManager.pukingEnabled = true;
        }
        // Both return within 15 s of re-enabling, so the loops kept scheduling while off.
        level.Run(15f);
        Assert.Contains("burp", PlayerLoop.sounds);
        Assert.Contains("vomit", PlayerLoop.sounds);
    }

    [Fact]
    public void No_burp_while_puking()
    {
        Level level = Level.Build();
        level.Run(2.9f);
        // Puking from 2.9 s holds back the burp until between 4.8 and 5.0 s.
        level.puker.pukeSystem.Play();
        level.Run(1.9f);
        Assert.DoesNotContain("burp", PlayerLoop.sounds);
        level.Run(0.2f);
        Assert.Contains("burp", PlayerLoop.sounds);
    }

    [Fact]
    public void A_new_camera_blend_replaces_the_running_one()
    {
        Level level = Start();
        Physics.Contact(level.body, level.cameraZone);
        level.Run(0.5f);
        // A second trigger with a 0.2 s blend replaces the running one: by 0.25 s the offset is at
        // Vector3.one on FixedUpdate, and the first blend does not resume.
        cameraController.masterCamera.cameraTrigger(Vector3.one, 0.2f);
        level.Run(0.25f);
        Near(Vector3.one, level.transposer.m_FollowOffset);
        Assert.Equal(CinemachineBrain.UpdateMethod.FixedUpdate, level.brain.m_UpdateMethod);
        level.Run(1f);
        Near(Vector3.one, level.transposer.m_FollowOffset);
    }

    [Fact]
    public void Blur_stays_while_dead_and_endBlur_clears_it_with_or_without_an_episode_running()
    {
        Level level = Level.Build();
        level.vision.minInterval = level.vision.maxInterval = 2f;
        level.Run(1f);
        // endBlur before any episode leaves the blur off.
        level.vision.endBlur();
        Assert.False(level.depthOfField.enabled.value);

        level.Run(2f);
        Assert.True(level.depthOfField.enabled.value);
        // During an episode endBlur turns it off and resets focus to 3; the next episode still
        // starts about 2 s later.
        level.vision.endBlur();
        Assert.False(level.depthOfField.enabled.value);
        Assert.Equal(3f, level.depthOfField.focusDistance.value);
        level.Run(2.1f);
        Assert.True(level.depthOfField.enabled.value);

        level.player.enableRagdoll("default");
        // While dead the blur stays on at focus 0, even across 12 s of episodes.
        level.Run(12f);
        Assert.True(level.depthOfField.enabled.value);
        Assert.Equal(0f, level.depthOfField.focusDistance.value);
    }
}
