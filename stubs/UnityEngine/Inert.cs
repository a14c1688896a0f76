// Stand-in for the Unity engine's rendering, audio, physics, animation, keyboard and Android bridge types (UnityEngine): they keep values and draw, play or hit nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }
    public class Texture2D : Texture
    {
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Cubemap : Texture { }
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public void Release() { }
        public void DiscardContents() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // Pivot and pixelsPerUnit are dropped in this stub, while Unity's Sprite keeps them in
            // properties of those names.
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader in this stub, while Unity returns null when no shader of
        /// that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Material() { }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            props = new Dictionary<string, object>(source.props);
        }
        T Get<T>(string key) { object v; return props.TryGetValue(key, out v) && v is T t ? t : default(T); }
        public Color color { get { return HasProperty("_Color") ? GetColor("_Color") : Color.white; } set { props["_Color"] = value; } }
        public Texture mainTexture { get { return Get<Texture>("_MainTex"); } set { props["_MainTex"] = value; } }
        public Vector2 mainTextureOffset { get { return Get<Vector2>("_MainTex_ST"); } set { props["_MainTex_ST"] = value; } }
        public bool HasProperty(string key) { return props.ContainsKey(key); }
        public Color GetColor(string key) { return Get<Color>(key); }
        public float GetFloat(string key) { return Get<float>(key); }
        public void SetColor(string key, Color value) { props[key] = value; }
        public void SetFloat(string key, float value) { props[key] = value; }
        public void SetVector(string key, Vector4 value) { props[key] = value; }
        public void SetMatrix(string key, Matrix4x4 value) { props[key] = value; }
        public void SetTexture(string key, Texture value) { props[key] = value; }
        public void SetTextureScale(string key, Vector2 value) { props[key + "_Scale"] = value; }
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public class Renderer : Component
    {
        Material instance, shared;
        public bool enabled { get; set; } = true;
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; }
        public Material sharedMaterial { get { return shared; } set { shared = value; instance = null; } }
        public Material material
        {
            get { if (instance == null) instance = shared != null ? new Material(shared) : new Material(); return instance; }
            set { instance = value; shared = value; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public enum FontStyle { Normal }

    public struct CharacterInfo
    {
        public int advance;
        public int glyphWidth;
    }

    public class Font : Object
    {
        public bool HasCharacter(char c) { return !char.IsControl(c); }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            // Widths are made up from the size, so at size 20 a letter gets 11 and a space 6, and
            // size 0 counts as 16, while Unity reads them from glyphs already requested into the
            // font texture.
            int w = Mathf.Max(1, Mathf.RoundToInt((size > 0 ? size : 16) * (ch == ' ' ? 0.3f : 0.55f)));
            info = new CharacterInfo { advance = w, glyphWidth = w };
            return HasCharacter(ch);
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
        public Font font { get; set; } = new Font();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject g in EngineHost.objects)
                    if (g.tag == "MainCamera" && g.activeInHierarchy) { Camera c = g.GetComponent<Camera>(); if (c != null && c.enabled) return c; }
                return null;
            }
        }
        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// Draws nothing in this stub, while Unity renders the camera's view into its target.
        /// </summary>
        public void Render() { }
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            orthographicSize = other.orthographicSize;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Maps as an orthographic camera in every case and ignores fieldOfView, while Unity
            // uses the camera's real projection.
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            return transform.TransformPoint(new Vector3((p.x / Screen.width * 2f - 1f) * w, (p.y / Screen.height * 2f - 1f) * h, p.z));
        }
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), transform.forward); }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        /// <summary>
        /// isPlaying stays true until Pause or Stop in this stub, while Unity clears it when a
        /// non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }
    public class AudioListener : Behaviour { }

    public class AnimationClip : Object { }
    public class AnimationState
    {
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
    }
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip { get; set; }
        public AnimationState this[string name] { get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; } }
        public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState(); }
        public bool Play() { return clip != null; }
        /// <summary>
        /// Only reports whether the name was added, and no state's normalizedTime ever advances,
        /// unlike an animation playing in Unity.
        /// </summary>
        public bool Play(string animation) { return states.ContainsKey(animation); }
        public void Sample() { }
    }
    public class Animator : Behaviour
    {
        /// <summary>
        /// Gives string.GetHashCode in this stub, not Unity's hash, so values taken from a real
        /// Unity build won't match.
        /// </summary>
        public static int StringToHash(string name) { return name.GetHashCode(); }
        public void Play(int stateNameHash) { }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve() { keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        /// <summary>
        /// Interpolates linearly between keys and ignores tangents, unlike Unity's curves, so keys
        /// (0,0) and (1,10) give 2.5 at time 0.25.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            return keys[keys.Length - 1].value;
        }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
        public void Clear() { }
        public void Emit(int count) { }
    }

    public class Collider : Component { }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
    public class Rigidbody : Component
    {
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
    }
    public struct RaycastHit
    {
        public Transform transform { get; set; }
    }
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
    }
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
    }

    public enum TouchScreenKeyboardType { Default }
    public class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }
        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; set; }
        public bool wasCanceled { get; set; }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure, bool alert)
        {
            return new TouchScreenKeyboard { text = text, active = true };
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject() { }
        static T Inert<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T); }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Inert<T>(); }
        public T GetStatic<T>(string fieldName) { return Inert<T>(); }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}
