// Stands in for UnityEngine's built-in components (camera, colliders, renderers, audio, animator, particles): plain objects that keep what the code sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public bool orthographic;
        public float depth;
        public int cullingMask = -1;
        public float aspect { get { return Screen.width / (float)Screen.height; } }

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

        float HalfHeight(float dist) { return orthographic ? orthographicSize : dist * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        /// <summary>Screen pixels (x, y) and distance z in front of the camera to world space.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z), w = h * aspect;
            return transform.TransformPoint(new Vector3((p.x / Screen.width * 2f - 1f) * w, (p.y / Screen.height * 2f - 1f) * h, p.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = transform.InverseTransformPoint(p);
            float h = HalfHeight(local.z), w = h * aspect;
            if (h == 0f) return new Vector3(Screen.width / 2f, Screen.height / 2f, local.z);
            return new Vector3((local.x / w * 0.5f + 0.5f) * Screen.width, (local.y / h * 0.5f + 0.5f) * Screen.height, local.z);
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public sealed class Rigidbody : Component
    {
        public bool useGravity = true;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material material;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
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
        /// <summary>
        /// The time is ignored and playback starts at once; Unity starts it at that time on the
        /// audio clock.
        /// </summary>
        public void PlayScheduled(double time) { Play(); }
        public void Stop() { playStart = -1; }
        /// <summary>
        /// Clears the start just as Stop does, so no position is kept; Unity keeps it for UnPause.
        /// </summary>
        public void Pause() { playStart = -1; }
        /// <summary>
        /// Does nothing here; Unity plays the clip on top of whatever is playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public sealed class AudioListener : Behaviour { }

    public struct AnimatorStateInfo
    {
        internal float time;
        /// <summary>How many times the state has played through.</summary>
        public float normalizedTime { get { return time / length; } }
        /// <summary>
        /// Fixed at one second here, so normalizedTime equals seconds played; Unity gives the
        /// state's real length.
        /// </summary>
        public float length { get { return 1f; } }
    }

    /// <summary>Keeps the state last played; the state's time runs on the simulated clock, one second a play-through.</summary>
    public sealed class Animator : Behaviour
    {
        [NonSerialized] double stateStart;
        public float speed = 1f;

        public void Play(string stateName, int layer, float normalizedTime) { stateStart = EngineHost.clock - normalizedTime; }
        public void Play(string stateName) { stateStart = EngineHost.clock; }
        public void Play(int stateNameHash) { stateStart = EngineHost.clock; }
        /// <summary>Seconds the current state has played.</summary>
        public float GetTime() { return (float)(EngineHost.clock - stateStart) * speed; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { time = GetTime() }; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>Keeps its play state; a non-looping system stops after its delay and duration on the simulated clock.</summary>
    public sealed class ParticleSystem : Component
    {
        [NonSerialized] double playStart = -1;
        public float duration = 1f;
        public bool loop;
        public float startDelay;
        public bool isPlaying { get { return playStart >= 0 && (loop || EngineHost.clock - playStart < duration + startDelay); } }
        public void Play() { playStart = EngineHost.clock; }
        public void Stop() { playStart = -1; }
        public void Pause() { playStart = -1; }
        public void Clear() { }
    }
}
