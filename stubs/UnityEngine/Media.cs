// Stand-in for the Unity engine's rendering, animation, sound and web types: values only, nothing
// is drawn or heard. PNG and JPG decoding is handed to StbImageSharp; WWW fetches for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using StbImageSharp;

namespace UnityEngine
{
    public class Material : Object
    {
        public Texture mainTexture;
        public Color color = Color.white;
        public Vector2 mainTextureScale = new Vector2(1f, 1f);
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            color = source.color;
            mainTextureScale = source.mainTextureScale;
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared;
        bool ownsMaterial;

        public Material sharedMaterial { get => shared; set { shared = value; ownsMaterial = false; } }

        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    shared = shared ? new Material(shared) { name = shared.name + " (Instance)" } : new Material();
                    ownsMaterial = true;
                }
                return shared;
            }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        /// <summary>Rows are kept bottom first, as Unity keeps them.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            width = image.Width;
            height = image.Height;
            pixels = new Color32[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                int source = ((height - 1 - i / width) * width + i % width) * 4;
                pixels[i] = new Color32(image.Data[source], image.Data[source + 1], image.Data[source + 2], image.Data[source + 3]);
            }
            return true;
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color Texel(int px, int py) => pixels[Math.Clamp(py, 0, height - 1) * width + Math.Clamp(px, 0, width - 1)];
            Color Mix(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
            return Mix(Mix(Texel(x0, y0), Texel(x0 + 1, y0), fx), Mix(Texel(x0, y0 + 1), Texel(x0 + 1, y0 + 1), fx), fy);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class Camera : Behaviour { }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
        public static Light sun;
        public static Material skybox;
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Play and Stop do nothing here, while Unity's ParticleSystem starts and stops emitting.
        /// </summary>
        public void Play() { }
        public void Stop() { }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        /// <summary>
        /// Play leaves no trace in this stub, while Unity's Animator moves to the named state.
        /// </summary>
        public void Play(string stateName) { }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Only the name and length are kept: channels and stream are ignored and the clip
            // holds no samples, unlike Unity's, which allocates sample data.
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool loop;
        public float time;
        public List<AudioClip> playedOneShots = new List<AudioClip>();
        float startedAt = float.NaN;

        /// <summary>
        /// This only compares the time since Play with the clip length, so pitch and the time field
        /// have no effect, whereas Unity plays from time at a speed scaled by pitch.
        /// </summary>
        public bool isPlaying => enabled && clip && (loop || Time.time - startedAt < clip.length);

        public void Play() => startedAt = Time.time;
        public void PlayOneShot(AudioClip clip) => playedOneShots.Add(clip);
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly string url;
        public string error { get; }
        public string text { get; } = "";

        /// <summary>
        /// The request completes inside the constructor and blocks the caller, while Unity's WWW
        /// downloads in the background and is polled with isDone.
        /// </summary>
        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("file://"))
                {
                    text = File.ReadAllText(url.Substring("file://".Length));
                    return;
                }
                HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
                text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        /// <summary>
        /// Gives an empty clip named after the file, where Unity decodes the downloaded audio.
        /// </summary>
        public AudioClip GetAudioClip() => AudioClip.Create(Path.GetFileNameWithoutExtension(url), 0, 1, 44100, false);

        public void Dispose() { }
    }
}
