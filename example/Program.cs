// The example: the host's part of one run through every job of the game. It loads the level, holds
// and presses keys, steps the frames (Level.Frame gives the walk's root motion, footstep events and
// contacts) and prints what the game's scripts did. Every value printed is computed by the scripts.
using System;
using System.Globalization;
using Cinemachine;
using UnityEngine;

// Plays the level through a set order of scenes. Each scene holds the axes with Hold, steps frames
// with Run or RunUntil until a trigger has disabled itself or the player is dead, and prints a
// Report. Each death then goes through Restart before the next scene. The invariant culture keeps
// every number printed with a dot, whatever the machine's locale.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Level level = Level.Build();
Transform player = level.player.transform;

// The sound list is cleared after it is printed, so each report lists only the sounds since the
// last one.
void Report(string what)
{
    CinemachineTransposer t = level.transposer;
    string state = level.player.Victory ? "won" : level.player.Dead ? "dead" : "alive";
    Console.WriteLine($"[{Time.time,6:F2}s] {what}");
    Console.WriteLine($"    player {player.position} facing {player.forward} Forward {level.anim.GetFloat("Forward"):F0} TurnAngle {level.anim.GetFloat("TurnAngle"):F1}, {state}, deaths {settingsManager.deathCount}");
    Console.WriteLine($"    text \"{level.screenText.text}\" alpha {level.screenText.color.a:F2}; blur focus {level.depthOfField.focusDistance.value:F2} {(level.depthOfField.enabled.value ? "on" : "off")}; fade {level.screenFade.color.a:F2}");
    Console.WriteLine($"    camera offset {t.m_FollowOffset} damping {t.m_XDamping:F0} brain {level.brain.m_UpdateMethod}; fire post {(level.firePost.GetComponent<ParticleSystem>().isPlaying ? "on" : "off")}, jet collider {(level.jet.enabled ? "on" : "off")}");
    if (PlayerLoop.sounds.Count > 0) Console.WriteLine($"    sounds: {string.Join(", ", PlayerLoop.sounds)}");
    PlayerLoop.sounds.Clear();
}

void Hold(float horizontal, float vertical)
{
    Input.SetAxis("Horizontal", horizontal);
    Input.SetAxis("Vertical", vertical);
}

// done is checked before every frame, and the loop stops after limit seconds of frames even if
// done never turns true; nothing reports reaching the limit.
void RunUntil(Func<bool> done, float limit)
{
    for (float t = 0; t < limit && !done(); t += PlayerLoop.frameTime) level.Frame();
}

// The first Space comes 0.3 s after the death and the second about a second after it; the first
// report prints whether the early press was ignored.
void Restart()
{
    level.Run(0.3f);
    Input.PressKey(KeyCode.Space);
    level.Frame();
    Report($"Space 0.3 s after the death: {(level.player.Dead ? "ignored" : "restarted")}");
    level.Run(0.7f);
    Console.WriteLine($"    before Restart: {Positions()}");
    Input.PressKey(KeyCode.Space);
    level.Frame();
    Report("Space: Restart");
    Console.WriteLine($"    after Restart: {Positions()}");
    level.Run(1.1f);
    Report($"1.1 s later: bone collisions {BoneCollisions()}, camera damping back");
}

void WaitForTheCar()
{
    Hold(0, 1);
    // The player walks until the car trigger has disabled itself, then stands for 3 s, which gives
    // the car time to move before the next walk.
    RunUntil(() => !level.carZone.enabled, 6f);
    Hold(0, 0);
    level.Run(3f);
    Report($"waited for the car: it stopped at {level.car.transform.position}");
}

void Dies(Func<string> what)
{
    RunUntil(() => level.player.Dead, 8f);
    Report(what());
    Hold(0, 0);
    Restart();
}

string Positions() => $"car {level.car.transform.position}, cyclist {level.cyclist.transform.position}, crate {level.crates[0].transform.position}; bone collisions {BoneCollisions()}";

string FireState() => level.fire.fireParticleSystem.isPlaying ? "burning" : "out";

string DecalState() => level.decal ? "present" : "gone";

string BoneCollisions() => level.Bone(HumanBodyBones.Hips).detectCollisions ? "on" : "off";

level.Run(0.5f);
Report($"level loaded: a ragdoll on each skeleton ({level.player.GetComponentsInChildren<CharacterJoint>().Length} joints on the player), decal {DecalState()}, fire {FireState()}");

Hold(-1, 0);
level.Run(0.4f);
Report("turning left");
Dies(() => "walked off the road");

level.hose.Play();
// Physics.ParticleHit delivers the hose's hit on the fire's collider directly, without any spray
// being simulated.
Physics.ParticleHit(level.hose, level.fire.GetComponent<Collider>());
Console.WriteLine($"the hose's particles hit the fire: fire {FireState()}");

Hold(1, 0);
Dies(() => $"walked into the hydrant: hips pushed away at {level.Bone(HumanBodyBones.Hips).velocity}");

Hold(0, 1);
level.Run(1.5f);
Report("walking forward, past the camera trigger");
RunUntil(() => !level.pushZone.enabled, 6f);
Report($"the push trigger: the crates are pushed, {level.crates[0].velocity}");
RunUntil(() => !level.carZone.enabled, 6f);
Report($"the car trigger: the car starts at {level.car.transform.position}");
Dies(() => $"the car hit him at {level.car.transform.position}");

WaitForTheCar();
Hold(0, 1);
RunUntil(() => !level.cyclistZone.enabled, 6f);
Report($"the cyclist trigger: the cyclist sets off from {level.cyclist.transform.position}");
Dies(() => $"the cyclist at {level.cyclist.transform.position}");

Hold(-1, 1);
Dies(() => "walked into the garbage bin");

Hold(0, 1);
RunUntil(() => !level.carZone.enabled, 6f);
level.Run(0.5f);
Hold(1, 0);
Dies(() => $"stepped off the kerb; foot checks {(level.feet.enabled ? "on" : "off")}");

WaitForTheCar();
Hold(0, 1);
RunUntil(() => !level.cyclistZone.enabled, 6f);
Hold(0, 0);
// The player stands 5 s after the cyclist trigger, giving the cyclist time to ride his waypoints
// before the walk to the goal.
level.Run(5f);
Report($"waited for the cyclist: he stopped at his last waypoint, {level.cyclist.transform.position}");
Hold(0, 1);
RunUntil(() => level.player.Victory, 8f);
Report("reached the goal");
level.Run(1.5f);
Report("after the goal the input eases to zero");
level.Run(2f);
Report($"the end: decal {DecalState()}, fire {FireState()}");
