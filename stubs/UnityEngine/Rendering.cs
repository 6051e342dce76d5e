// Stand-in for Unity's rendering and audio types: textures with real pixels, sprites, renderers, camera, animator, audio.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the state that game code sets on textures, sprites, materials, renderers, animators
    /// and audio sources, with no drawing or sound.
    /// </summary>
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Max(0, System.Math.Min(x, width - 1));
            y = Mathf.Max(0, System.Math.Min(y, height - 1));
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored here, unlike Unity.
            return new Sprite { texture = texture };
        }
    }

    public class Material
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material() { }
        public Material(Material source) { mainTexture = source.mainTexture; floats = new Dictionary<string, float>(source.floats); }

        public Texture mainTexture;
        public void SetFloat(int nameID, float value) { floats[Shader.names[nameID]] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0; }
    }

    public static class Shader
    {
        internal static readonly List<string> names = new List<string>();

        public static int PropertyToID(string name)
        {
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }
    }

    public class Renderer : Component
    {
        Material ownMaterial;

        public bool enabled = true;
        public int sortingOrder;
        public Material material { get { return ownMaterial ??= new Material(); } set { ownMaterial = value; } }
    }

    public class MeshRenderer : Renderer { }

    public enum SpriteMaskInteraction { None, VisibleInsideMask }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteMaskInteraction maskInteraction;
    }

    public class SpriteMask : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float fieldOfView = 60;

        public static Camera main
        {
            get
            {
                return Engine.AllObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
            }
        }
    }

    public class Animator : Behaviour
    {
        public string lastTrigger;
        public void SetTrigger(string name) { lastTrigger = name; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public bool mute;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Pause here; in Unity it turns false when a non-looping clip
        /// ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
    }
}
