// Stand-in for the game engine's rendering, audio and animation (not the engine's code): plain
// data that the scripts set and read back; nothing is drawn or played.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { public int width = 1, height = 1; }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        readonly HashSet<string> declared = new HashSet<string>();
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Shader shader;
        // A material made with named properties has them (as its shader would declare them).
        public Material(params string[] properties) { declared.UnionWith(properties); }
        public Material(Material source)
        {
            name = source.name; shader = source.shader;
            declared.UnionWith(source.declared);
            foreach (var kv in source.values) values[kv.Key] = kv.Value;
        }
        public bool HasProperty(string name) { return declared.Contains(name) || values.ContainsKey(name); }
        T Get<T>(string name) { return values.TryGetValue(name, out object v) && v is T t ? t : default(T); }
        public void SetColor(string name, Color value) { values[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name); }
        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetInt(string name, int value) { values[name] = value; }
        public int GetInt(string name) { return Get<int>(name); }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public Vector4 GetVector(string name) { return Get<Vector4>(name); }
        public void SetTextureScale(string name, Vector2 value) { values[name + "_ST.scale"] = value; }
        public void SetTextureOffset(string name, Vector2 value) { values[name + "_ST.offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get<Vector2>(name + "_ST.offset"); }
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static implicit operator Vector4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0); }
        public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial = new Material();
        [NoCopy] Material instance;
        [NoCopy] bool wasVisible;
        // Renderer.material is this renderer's own copy of its shared material.
        public Material material
        {
            // In this stub sharedMaterial keeps pointing at the original after the copy is made.
            // In Unity, reading material also makes the copy the renderer's shared material.
            get { if (instance == null) instance = new Material(sharedMaterial); return instance; }
            set { sharedMaterial = value; instance = null; }
        }
        // No frustum: a renderer is seen while it is enabled and active.
        public bool isVisible => enabled && gameObject.Live;
        internal override void OnCloned(Component source) { Renderer r = (Renderer)source; sharedMaterial = r.instance ?? r.sharedMaterial; }

        internal static void VisibilityPass()
        {
            foreach (Renderer r in Host.Live<Renderer>().ToList())
            {
                bool now = r.isVisible;
                if (now == r.wasVisible) continue;
                r.wasVisible = now;
                Host.SendMessage(r.gameObject, now ? "OnBecameVisible" : "OnBecameInvisible", null);
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Bounds localBounds; }
    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
    }
    public class TrailRenderer : Renderer { }

    public class Mesh : Object
    {
        Vector3[] vertexData = new Vector3[0];
        public Vector3[] vertices { get { return (Vector3[])vertexData.Clone(); } set { vertexData = (Vector3[])value.Clone(); } }
    }
    public class MeshFilter : Component
    {
        public Mesh sharedMesh = new Mesh();
        [NoCopy] Mesh instance;
        public Mesh mesh
        {
            // As with the material, sharedMesh still holds the original here. In Unity, reading
            // mesh makes the copy the filter's shared mesh too.
            get { if (instance == null) { instance = new Mesh(); instance.vertices = sharedMesh.vertices; } return instance; }
            set { sharedMesh = value; instance = null; }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        [NoCopy] float startTime = -1f;
        // A system is alive for its duration from its first frame.
        public bool IsAlive() { if (startTime < 0) startTime = Time.time; return Time.time - startTime < duration; }
    }

    public class Camera : Behaviour
    {
        public const int ScreenWidth = 1920, ScreenHeight = 1080;
        public float fieldOfView = 60f;
        public static Camera main => Host.Live<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
        // Casts through a screen of fixed size, by the camera's vertical field of view.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (pos.x / ScreenWidth * 2f - 1f) * h * ScreenWidth / ScreenHeight;
            float y = (pos.y / ScreenHeight * 2f - 1f) * h;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }
    }

    public class AudioClip : Object { public float length = 1f; }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        [NoCopy] float playingUntil = -1f;
        /// <summary>
        /// A non-looping clip plays for its length whatever the pitch in this stub. Unity's
        /// playback length changes with pitch.
        /// </summary>
        public bool isPlaying => loop ? playingUntil >= 0 : Time.time < playingUntil;
        public void Play() { playingUntil = Time.time + (clip ? clip.length : 0f); }
        public void Stop() { playingUntil = -1f; }
        /// <summary>
        /// Plays nothing and changes no state in this stub, unlike Unity, which plays the clip
        /// once.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
        /// <summary>
        /// Creates nothing in this stub, unlike Unity, which makes a temporary object with an audio
        /// source at the position.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
    }

    public class RuntimeAnimatorController : Object { }
    public class AnimatorOverrideController : RuntimeAnimatorController { }
    public class Animator : Behaviour
    {
        [NoCopy] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NoCopy] readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        [NoCopy] readonly Dictionary<int, string> states = new Dictionary<int, string>();
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { states[layer] = stateName; }
        // The state last played on a layer (the stand-in's record of Play).
        public string PlayedState(int layer) { return states.TryGetValue(layer, out string s) ? s : null; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetLayerWeight(int layer, float weight) { weights[layer] = weight; }
        public float GetLayerWeight(int layer) { return weights.TryGetValue(layer, out float v) ? v : (layer == 0 ? 1f : 0f); }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        // Linear between keys, held flat outside them.
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }
}
