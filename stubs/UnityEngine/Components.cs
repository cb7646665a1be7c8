// Stands in for UnityEngine's built-in components (camera, colliders, renderers, audio, animator, particles): plain objects that keep what the code sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public bool orthographic;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0, 0, 1, 1);
        public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
        public float aspect { get { return pixelHeight == 0 ? 1f : pixelWidth / (float)pixelHeight; } set { } }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var o in EngineHost.SceneObjectsOfType(typeof(Camera)))
                {
                    var c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }
        public static Camera current { get { return main; } }
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (var o in EngineHost.SceneObjectsOfType(typeof(Camera))) if (((Camera)o).enabled) list.Add((Camera)o);
                return list.ToArray();
            }
        }
        public static int allCamerasCount { get { return allCameras.Length; } }

        float HalfHeight(float dist) { return orthographic ? orthographicSize : dist * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        /// <summary>Screen pixels (x, y) and distance z in front of the camera to world space.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var v = ScreenToViewportPoint(p);
            return ViewportToWorldPoint(new Vector3(v.x, v.y, p.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth + pixelRect.x, v.y * pixelHeight + pixelRect.y, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z), w = h * aspect;
            return transform.TransformPoint(new Vector3((v.x * 2f - 1f) * w, (v.y * 2f - 1f) * h, v.z));
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var local = transform.InverseTransformPoint(p);
            float h = HalfHeight(local.z), w = h * aspect;
            if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / w * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            return new Vector3((p.x - pixelRect.x) / Math.Max(1, pixelWidth), (p.y - pixelRect.y) / Math.Max(1, pixelHeight), p.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth + pixelRect.x, v.y * pixelHeight + pixelRect.y, v.z); }
        public Ray ScreenPointToRay(Vector3 p)
        {
            var near = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            var far = ScreenToWorldPoint(new Vector3(p.x, p.y, farClipPlane));
            return new Ray(near, far - near);
        }
        public void Render() { }
    }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger;
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public sealed class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;
        public float mass = 1f;
        public Vector3 velocity;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public Material material
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public sealed class Skybox : Behaviour
    {
        public Material material;
    }

    /// <summary>Keeps the clip and settings; "playing" lasts the clip's length on the simulated clock.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        public float time;
        [NonSerialized] double playStart = -1;

        public bool isPlaying
        {
            get
            {
                if (playStart < 0 || clip == null || !isActiveAndEnabled) return false;
                return loop || EngineHost.clock - playStart < clip.length;
            }
        }
        public void Play() { playStart = EngineHost.clock; }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { playStart = EngineHost.clock + delay; }
        public void PlayScheduled(double time) { Play(); }
        public void Stop() { playStart = -1; }
        public void Pause() { playStart = -1; }
        public void UnPause() { Play(); }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time, len;
        public int shortNameHash { get { return hash; } }
        public int fullPathHash { get { return hash; } }
        public int nameHash { get { return hash; } }
        public float normalizedTime { get { return len > 0 ? time / len : 1f; } }
        public float length { get { return len; } }
        public bool loop { get { return false; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == hash || Animator.StringToHash(name.Substring(name.LastIndexOf('.') + 1)) == hash; }
        public bool IsTag(string tag) { return false; }
    }

    public class RuntimeAnimatorController : Object { }

    /// <summary>Keeps parameters and the state last played; the state's time runs on the simulated clock.</summary>
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        [NonSerialized] int stateHash;
        [NonSerialized] double stateStart;
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public bool applyRootMotion;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = 23;
                foreach (char c in name ?? "") h = h * 31 + c;
                return h;
            }
        }
        public void Play(string stateName) { Play(StringToHash(stateName)); }
        public void Play(string stateName, int layer) { Play(stateName); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName); }
        public void Play(int stateNameHash) { stateHash = stateNameHash; stateStart = EngineHost.clock; }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash); }
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { hash = stateHash, time = (float)(EngineHost.clock - stateStart) * speed, len = 1f };
        }
        /// <summary>Seconds the current state has played.</summary>
        public float GetTime() { return (float)(EngineHost.clock - stateStart) * speed; }
        public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }
        public void ResetTrigger(string name) { parameters.Remove(StringToHash(name)); }
        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(StringToHash(name), out v) && v is bool b && b; }
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(StringToHash(name), out v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(StringToHash(name), out v) && v is float f ? f : 0f; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>Keeps its play state; a non-looping system stops after its duration on the simulated clock.</summary>
    public sealed class ParticleSystem : Component
    {
        [NonSerialized] double playStart = -1;
        public float duration = 1f;
        public bool loop;
        public float startDelay;
        public bool playOnAwake = true;
        public bool isPlaying { get { return playStart >= 0 && (loop || EngineHost.clock - playStart < duration + startDelay); } }
        public bool isStopped { get { return !isPlaying; } }
        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            playStart = EngineHost.clock;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            playStart = -1;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Stop(false);
        }
        public void Pause() { playStart = -1; }
        public void Clear() { }
        public void Simulate(float t) { }
    }
}
