/*
 * Plays short sounds by spawning a temporary child object with its own AudioSource under one
 * persistent listener object. Volume is read from the option settings and the audio manager at
 * call time. The clip is loaded by path inside a coroutine, and the child is destroyed ten seconds
 * later. Because each child is named after its clip path, isPlaying can look a sound up by that
 * name while the child still exists.
 */
using UnityEngine;
using System.Collections;

public class EventAudioListener : MonoBehaviour
{
    private static EventAudioListener instance;

    public static EventAudioListener Instance
    {
        get
        {
            // Created on first access if no instance exists yet; Awake on the new component then
            // registers it as the instance.
            if (instance == null)
            {
                var go = new GameObject("event_auido_listener");
                instance = go.AddComponent<EventAudioListener>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {

    }

    /// <summary>
    /// 播放声音（名字为完整路径）
    /// </summary>
    public void PlayOneShotWithPath(string name)
    {
        float tmpAudioVolum = HelixSingleton<OptionSetting>.Instance.MainAudio == true ? AudioManager.Instance.CharacterVolume : 0;
        this.StartCoroutine(_play(name, tmpAudioVolum));
    }

    public void PlayOneShot(string name)
    {
        // Both the main and sound-effect switches must be on, otherwise the sound plays at volume
        // zero.
        float tmpAudioVolum = HelixSingleton<OptionSetting>.Instance.MainAudio == true && HelixSingleton<OptionSetting>.Instance.SeAudio == true ? AudioManager.Instance.EffectVolume : 0;
        this.StartCoroutine(_play("se/ui/" + name, tmpAudioVolum));
    }

    private IEnumerator _play(string path, float value)
    {
        GameObject go = NGUITools.AddChild(this.gameObject);
        go.name = path;
        AudioSource source = go.AddComponent<AudioSource>();
        source.enabled = false;
        source.clip = ResLoader.Load<AudioClip>(path);
        source.volume = value;
        source.pitch = 1.0f;
        source.mute = false;

        // The source stays disabled for a frame and is then enabled. Nothing calls Play, so
        // playback relies on the source's play-on-awake behaviour.
        yield return new WaitForSeconds(0);
        source.enabled = true;
        // Ten seconds is the fixed lifetime of the child, whatever the clip's length.
        yield return new WaitForSeconds(10);
        Destroy(go);
    }

    public bool isPlaying(string audio)
    {
        bool isPlaying = false;
        GameObject audioObj = null;
        foreach (Transform child in transform)
        {
            if (child.name == audio)
            {
                audioObj = child.gameObject;
                break;
            }
        }
        // True whenever a child with this name still exists, which covers the whole ten seconds
        // after the request rather than the clip's actual length.
        if (audioObj != null)
        {
            isPlaying = true;
        }
        return isPlaying;
    }
}
