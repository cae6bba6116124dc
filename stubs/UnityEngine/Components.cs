// Stand-in for the Unity engine's plain components and assets (not rebuilt): they hold the state that
// the game's scripts set; nothing is drawn or heard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Moved each frame by its velocity unless kinematic or frozen.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeAll = 126
    }

    public class Collider : Component
    {
    }

    /// <summary>
    /// Nothing is drawn here, so isVisible stays false unless the host sets it.
    /// </summary>
    public class Renderer : Component
    {
        public bool isVisible;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> values = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            values[name] = value;
        }

        public bool GetBool(string name)
        {
            return values.TryGetValue(name, out var value) && value;
        }

        public override string ToString()
        {
            return "Animator " + string.Join(", ", values.Select(v => v.Key + "=" + v.Value));
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
    }

    public class TerrainData : Object
    {
        public SplatPrototype[] splatPrototypes = new SplatPrototype[0];
    }

    public class SplatPrototype
    {
        public Texture2D texture;
    }

    public class Texture2D : Object
    {
    }

    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }
}
