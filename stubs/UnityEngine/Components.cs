// Stand-in for Unity's built-in components and helpers that the scripts touch. There is no physics,
// sound device or renderer: the host delivers trigger and collision messages, Play records nothing
// audible, and static batching has nothing to do.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        public float mass = 1f;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (mode == ForceMode.Impulse)
                velocity += force / mass;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
    }

    public class MeshCollider : Collider
    {
    }

    public class Collision
    {
        // Set by the host, which stands in for the physics engine.
        public Vector3 impulse;
    }

    public class Animation : Behaviour
    {
    }

    public class Camera : Behaviour
    {
    }

    public class AudioClip : Object
    {
        // For the host, which makes the clips that Unity would import.
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        // No sound device: nothing is ever heard playing.
        public bool isPlaying
        {
            get { return false; }
        }

        public void Play()
        {
        }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static float fogStartDistance;
        public static float fogEndDistance;
    }

    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }
}
