// Stand-in for Unity (UnityEngine): the animator, sound, particles, cameras and gizmos as the game's
// scripts use them. Nothing is rendered or heard: the host reads what plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips,
        LeftUpperLeg,
        RightUpperLeg,
        LeftLowerLeg,
        RightLowerLeg,
        Spine,
        Head,
        LeftUpperArm,
        RightUpperArm,
        LeftLowerArm,
        RightLowerArm
    }

    public class RuntimeAnimatorController : Object { }

    public class Avatar : Object { }

    /// <summary>Plays the host's animation: while enabled it holds the humanoid bones in the pose they had
    /// when it first played, and the host gives the root motion in deltaPosition.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        Dictionary<Transform, (Vector3 position, Quaternion rotation)> pose;
        public RuntimeAnimatorController runtimeAnimatorController;
        public Avatar avatar;
        public Vector3 deltaPosition { get; set; }

        /// <summary>The descendant named after the bone.</summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return transform.FindDescendant(humanBoneId.ToString()); }

        public void SetFloat(string name, float value) { parameters[name] = value; }

        /// <summary>Moves the parameter towards the value, by deltaTime/dampTime of the way.</summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(name);
            parameters[name] = dampTime > 0f ? current + (value - current) * Math.Min(1f, deltaTime / dampTime) : value;
        }

        public float GetFloat(string name) { return parameters.TryGetValue(name, out float value) ? value : 0f; }

        internal void Pose()
        {
            if (pose == null)
            {
                pose = new Dictionary<Transform, (Vector3, Quaternion)>();
                foreach (HumanBodyBones bone in Enum.GetValues(typeof(HumanBodyBones)))
                {
                    Transform t = GetBoneTransform(bone);
                    if (t) pose[t] = (t.localPosition, t.localRotation);
                }
            }
            foreach (var bone in pose)
            {
                bone.Key.localPosition = bone.Value.position;
                bone.Key.localRotation = bone.Value.rotation;
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays until stopped, or until a clip that does not loop has ended.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool playing;
        double start;

        public bool isPlaying { get { return playing && clip && (loop || PlayerLoop.now < start + clip.length); } }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (!clip) return;
            playing = true;
            start = PlayerLoop.now + delay;
            PlayerLoop.sounds.Add(clip.name);
        }

        public void Stop() { playing = false; }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public struct ParticleCollisionEvent
    {
        public Component colliderComponent { get; internal set; }
    }

    /// <summary>Plays until stopped, or until the duration of a system that does not loop has passed.</summary>
    public class ParticleSystem : Component
    {
        internal readonly List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();
        float duration = 5f;
        bool loop = true;
        bool playing;
        double start;

        public MainModule main { get { return new MainModule(this); } }

        public bool isPlaying { get { return playing && (loop || PlayerLoop.now < start + duration); } }

        public void Play(bool withChildren = true)
        {
            if (isPlaying) return;
            playing = true;
            start = PlayerLoop.now;
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            playing = false;
        }

        /// <summary>Fills the list with the recorded collision events on the object and returns their count.</summary>
        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            collisionEvents.AddRange(this.collisionEvents.FindAll(e => e.colliderComponent.gameObject == go));
            return collisionEvents.Count;
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float duration { get { return system.duration; } set { system.duration = value; } }
            public bool loop { get { return system.loop; } set { system.loop = value; } }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main { get { return PlayerLoop.Live<Camera>().Find(c => c.enabled && c.tag == "MainCamera"); } }
    }

    /// <summary>The stand-in has no editor: the scripts only ever run in play mode.</summary>
    public static class Application
    {
        public static bool isPlaying { get { return true; } }
    }

    /// <summary>Gizmos are editor drawings: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
