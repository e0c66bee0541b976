// Stand-in for Unity (UnityEngine): rigidbodies, colliders, joints, layers, raycasts and the contact
// messages. There is no physics engine: the player loop moves each non-kinematic rigidbody by its
// velocity, and the host reports which colliders touch.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;
        public bool detectCollisions = true;
        public float mass = 1f;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>A sleeping body is at rest.</summary>
        public void Sleep()
        {
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }

        /// <summary>No effect on a kinematic body, as in Unity.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Force) velocity += force * (Time.fixedDeltaTime / mass);
            else if (mode == ForceMode.Impulse) velocity += force / mass;
            else velocity += force;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
    }

    public class CharacterJoint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 axis = Vector3.right;
        public Vector3 swingAxis = Vector3.up;
        public bool autoConfigureConnectedAnchor = true;
        public bool enableProjection;
    }

    public class Collision
    {
        public Collider collider { get; }
        public GameObject gameObject { get { return collider.gameObject; } }

        internal Collision(Collider other) { collider = other; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    /// <summary>Layer names come from the game's project settings, ProjectSettings/TagManager.asset.</summary>
    public struct LayerMask
    {
        static List<string> layers;

        public static int NameToLayer(string layerName)
        {
            if (layers == null)
            {
                string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"));
                List<string> names = new List<string>();
                int i = Array.FindIndex(lines, l => l.Trim() == "layers:");
                while (++i < lines.Length && lines[i].TrimStart().StartsWith("-"))
                {
                    names.Add(lines[i].Trim().Substring(1).Trim());
                }
                layers = names;
            }
            return layers.IndexOf(layerName);
        }
    }

    public static class Physics
    {
        /// <summary>The nearest enabled BoxCollider on the mask's layers that the ray enters within
        /// maxDistance; boxes are axis-aligned around their center, and a ray starting inside one misses it.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool hit = false;
            foreach (BoxCollider box in PlayerLoop.Live<BoxCollider>())
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Vector3 center = box.transform.TransformPoint(box.center);
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    float low = center[axis] - box.size[axis] / 2f - ray.origin[axis];
                    float high = center[axis] + box.size[axis] / 2f - ray.origin[axis];
                    float d = ray.direction[axis];
                    if (Math.Abs(d) < 1e-9f)
                    {
                        if (low > 0f || high < 0f) exit = float.NegativeInfinity;
                        continue;
                    }
                    enter = Math.Max(enter, Math.Min(low / d, high / d));
                    exit = Math.Min(exit, Math.Max(low / d, high / d));
                }
                if (enter < 0f || enter > exit || enter > maxDistance || (hit && enter >= hitInfo.distance)) continue;
                hit = true;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * enter, distance = enter, collider = box };
            }
            return hit;
        }

        /// <summary>The host reports two colliders touching: when both are enabled and their bodies detect
        /// collisions, each object gets OnTriggerEnter(the other collider) if either is a trigger, else
        /// OnCollisionEnter(a Collision with the other). Returns whether the messages went out.</summary>
        public static bool Contact(Collider a, Collider b)
        {
            if (!Touchable(a) || !Touchable(b)) return false;
            if (a.isTrigger || b.isTrigger)
            {
                PlayerLoop.SendMessage(a.gameObject, "OnTriggerEnter", b);
                PlayerLoop.SendMessage(b.gameObject, "OnTriggerEnter", a);
            }
            else
            {
                PlayerLoop.SendMessage(a.gameObject, "OnCollisionEnter", new Collision(b));
                PlayerLoop.SendMessage(b.gameObject, "OnCollisionEnter", new Collision(a));
            }
            return true;
        }

        /// <summary>The host reports a particle of the system hitting the collider: the system records the
        /// collision event and its object gets OnParticleCollision(the collider's object).</summary>
        public static void ParticleHit(ParticleSystem system, Collider collider)
        {
            system.collisionEvents.Add(new ParticleCollisionEvent { colliderComponent = collider });
            PlayerLoop.SendMessage(system.gameObject, "OnParticleCollision", collider.gameObject);
            system.collisionEvents.Clear();
        }

        static bool Touchable(Collider c)
        {
            Rigidbody body = c ? c.GetComponent<Rigidbody>() : null;
            return c && c.enabled && (!body || body.detectCollisions);
        }
    }
}
