// Stand-in for Unity (UnityEngine): audio, sprites, materials and renderers, the inspector
// attributes, Application.OpenURL, Gizmos and Debug.DrawRay (which draw nothing), and one type each
// in UnityEngine.SocialPlatforms and UnityEngine.Networking.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    // Plays for the clip's length on the frame clock; there is no sound.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        private float playEnd = -1f;

        public bool isPlaying
        {
            get { return Time.time <= playEnd; }
        }

        public void Play()
        {
            playEnd = clip != null ? Time.time + clip.length : -1f;
        }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    // Keeps no trail points, so there is nothing to clear.
    public class TrailRenderer : Renderer
    {
        public void Clear()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public readonly float height;

        public SpaceAttribute(float height)
        {
            this.height = height;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            EngineHost.Log("OpenURL: " + url);
        }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public static partial class Debug
    {
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
        {
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    // The game imports this namespace and uses nothing from it.
    public interface ISocialPlatform
    {
    }
}

namespace UnityEngine.Networking
{
    // The game imports this namespace and uses nothing from it.
    public class NetworkTransport
    {
    }
}
