/*
 * Each frame, sets the attached AudioSource's volume to the AudioManager level for its type
 * (effect, BGM or voice). The volume is 0 when OptionSetting turns off either the main audio
 * switch or the switch for that type.
 */
using UnityEngine;

public class VolumeChecker : MonoBehaviour {

    public VolumeType type;

    AudioSource aus;

    // Use this for initialization
    void Start() {
        aus = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Skips frames with no AudioSource or no clip, leaving the volume as it was.
    /// </summary>
    void Update() {
        if (aus == null) {
            return;
        }

        if (aus.clip == null) {
            return;
        }

        // Stays 0 for any type outside the three cases.
        float volume = 0.0f;
        switch (type) {
            case VolumeType.Eff:
                volume = (!HelixSingleton<OptionSetting>.Instance.MainAudio || !HelixSingleton<OptionSetting>.Instance.SeAudio) ? 0.0f : AudioManager.Instance.EffectVolume;
                break;
            case VolumeType.Bgm:
                volume = (!HelixSingleton<OptionSetting>.Instance.MainAudio || !HelixSingleton<OptionSetting>.Instance.BgmAudio) ? 0.0f : AudioManager.Instance.BgmVolume;
                break;
            case VolumeType.Voa:
                volume = (!HelixSingleton<OptionSetting>.Instance.MainAudio || !HelixSingleton<OptionSetting>.Instance.VoaAudio) ? 0.0f : AudioManager.Instance.CharacterVolume;
                break;
        }
        aus.volume = volume;
    }

    public enum VolumeType {
        Eff = 0,
        Bgm,
        Voa
    }
}
