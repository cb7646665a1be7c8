/*
 * Plain C# singleton that controls background music, sound effects and character voice playback
 * and volume. BGM plays either through an AudioSource on the scene's AudioListener object (AddBgm)
 * or by enabling existing sources whose clip matches (playBGM). Both record the sources they play
 * in the bgm list, which OnSetting, setBGMVolume, getBGMVolume and fadeBGMVolume then act on.
 * Every volume write checks OptionSetting: if the main switch or the matching channel switch is
 * off, the volume becomes 0. currentName picks the city track from day or night and the sakura
 * switch, and playByScene maps scenes to tracks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class AudioManager
{
    /// <summary>
    /// Created on the first Instance access; the class is not a component, so it does not depend on
    /// any scene's lifetime.
    /// </summary>
    static AudioManager _instance;

    /// <summary>
    /// single
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AudioManager();
            }

            return _instance;
        }
    }

    /// <summary>
    /// bgm 音量
    /// </summary>
    public float BgmVolume = 0.2f;

    /// <summary>
    /// 音效 音量
    /// </summary>
    public float EffectVolume = 0.2f;

    /// <summary>
    /// 角色 音量
    /// </summary>
    public float CharacterVolume = 1f;

    /// <summary>
    /// Picks one of four tracks: bgm_city, bgm_city_sakura, bgm_citynight or bgm_citynight_sakura.
    /// Sakura counts as on only when switch_sakura is 1, and a missing Switch counts as off.
    /// </summary>
    public string currentName
    {
        get
        {
            bool night = MainCityController.Night;
            bool sakura = (PlayerData.Instance.Switch != null && PlayerData.Instance.Switch.switch_sakura == 1);
            string name = night ? !sakura? "bgm_citynight":"bgm_citynight_sakura" : !sakura ? "bgm_city" : "bgm_city_sakura";
            return name;
        }
    }

    private AudioSource _bgmController;

    /// <summary>
    /// Caches the first scene AudioSource whose clip name equals currentName. When none matches it
    /// returns null and searches again next time; once something is cached, it is not searched
    /// again even if currentName changes.
    /// </summary>
    public AudioSource bgmController
    {
        get
        {
            if (_bgmController == null)
            {
                AudioSource[] soundSource = GameObject.FindObjectsOfType<AudioSource>();
                AudioSource tmp = soundSource.ToList().Find(o => o.clip != null && o.clip.name == currentName);
                _bgmController = tmp;
                return tmp;
            }
            return _bgmController;
        }
    }

    /// <summary>
    /// An empty name means the current city track. The clip is loaded from music/bgm/ and played at
    /// once through bgmController, and nothing happens if the clip or the source is missing; this
    /// path does not add the source to bgm.
    /// </summary>
    public void replaceBgm(string name = "")
    {
        if (String.IsNullOrEmpty(name))
        {
            name = currentName;
        }

        string path = "music/bgm/";
        name = path + name;
        AudioClip clip = ResLoader.Load(name) as AudioClip;
        if (clip != null && bgmController != null)
        {
            bgmController.clip = clip;
            bgmController.mute = false;
            bgmController.enabled = true;
            bgmController.PlayScheduled(0);
        }
    }

    /// <summary>
    /// Sources that the volume methods act on; AddBgm appends to it and playBGM rebuilds it.
    /// </summary>
    private List<AudioSource> bgm = new List<AudioSource>();

    public void playByScene(GScene currentScene = GScene.None)
    {
        // Does nothing in the login scene. GScene.None means SceneMgr's current scene. CardDraw
        // gets bgm_public_house, Map gets bgm_map_sakura when MapPanel.entry is not Normal, and
        // every other case gets the city track from currentName.
        if (Application.loadedLevelName.Contains("Login"))
        {
            return;
        }

        if (currentScene == GScene.None)
        {
            currentScene = HelixSingleton<SceneMgr>.Instance.current;
        }
        string name = currentName;
        switch (currentScene)
        {
            case GScene.CardDraw:
                this.AddBgm("music/bgm/bgm_public_house");
                break;
            case GScene.Guild:
            case GScene.Main:
                this.AddBgm("music/bgm/"+name);
                break;
            case GScene.Map:
                if (MapPanel.entry == MapPanel.Entry.Normal)
                {
                    this.AddBgm("music/bgm/" + name);
                }
                else
                {
                    this.AddBgm(MapPanel.entry != MapPanel.Entry.Normal ? "music/bgm/bgm_map_sakura" : "music/bgm/" + name);
                }
                break;
            default:
                this.AddBgm("music/bgm/" + name);
                break;
        }
    }

    public void Clear()
    {
        // Only forgets the tracked sources; it does not stop them or change their volume.
        bgm.Clear();
    }

    /// <summary>
    /// 选项内容
    /// </summary>
    public void OnSetting()
    {
        // Reapplies the options to the tracked sources: 0 when muted, otherwise BgmVolume.
        bgm.ForEach(one =>
        {
            one.volume = (!HelixSingleton<OptionSetting>.Instance.MainAudio || !HelixSingleton<OptionSetting>.Instance.BgmAudio) ? 0 : this.BgmVolume;
        });
    }

    public void scaleBgm(float value)
    {
        // Acts on every scene source whose clip name contains "bgm" in any letter case, whether
        // tracked or not; the options can still force 0.
        AudioSource[] soundSource = GameObject.FindObjectsOfType<AudioSource>();
        foreach (AudioSource tmp in soundSource)
        {
            if ((tmp.clip != null) && tmp.clip.name.ToLower().Contains("bgm"))
            {
                tmp.volume = (!HelixSingleton<OptionSetting>.Instance.MainAudio || !HelixSingleton<OptionSetting>.Instance.BgmAudio) ? 0 : value;
            }
        }
    }

    /// <summary>
    /// 开始播放Music  具体参照下面的playBGM过程
    /// </summary>
    /// <param name="_clip"></param>
    public void AddBgm(string _clip)
    {
        // Only the last path segment is compared with the current clip name; for example
        // "music/bgm/bgm_city" gives "bgm_city".
        String[] splitBgm = _clip.Split('/');
        String bgm = splitBgm[splitBgm.Length - 1];
        AudioListener listener = GameObject.FindObjectOfType<AudioListener>();
        if (listener != null)
        {
            AudioSource audio = listener.GetComponent<AudioSource>();
            // Reuses the AudioSource on the listener's object or adds one. The clip is reloaded
            // and restarted only when the source has no clip or a different one, so asking for the
            // track already set does not restart it.
            AudioSource aduioSource = audio != null ? audio : listener.gameObject.AddComponent<AudioSource>();
            if ((aduioSource.clip != null && bgm != aduioSource.clip.name) || aduioSource.clip == null)
            {
                AudioClip clip = ResLoader.Load(_clip) as AudioClip;
                aduioSource.clip = clip;
                aduioSource.loop = true;
                aduioSource.playOnAwake = false;
                aduioSource.Play();
                aduioSource.volume = (!HelixSingleton<OptionSetting>.Instance.MainAudio || !HelixSingleton<OptionSetting>.Instance.BgmAudio) ? 0 : this.BgmVolume;
                this.bgm.Add(aduioSource);
            }
        }
        else
        {
            // With no AudioListener in the scene, falls back to playBGM with the bare clip name,
            // so only existing sources holding that clip will play.
            playBGM(bgm);
        }
    }

    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="objs"></param>
    public void playBGM(params object[] objs)
    {
        // Rebuilds the tracked list from scratch. Each scene source whose clip name matches one of
        // objs is tracked, enabled, given the option-checked volume and started if idle; every
        // other source is stopped, effect and voice sources included.
        bgm.Clear();
        AudioSource[] soundSource = GameObject.FindObjectsOfType<AudioSource>();
        foreach (AudioSource tmp in soundSource)
        {
            bool contains = false;
            foreach (object o in objs)
            {
                string name = o as string;
                if (tmp.clip == null)
                {
                    continue;
                }
                if (tmp.clip.name == name)
                {
                    contains = true;
                    break;
                }
            }
            if (contains)
            {
                if (!bgm.Contains(tmp))
                {
                    bgm.Add(tmp);
                }
                tmp.enabled = true;
				tmp.volume = (!HelixSingleton<OptionSetting>.Instance.MainAudio || !HelixSingleton<OptionSetting>.Instance.BgmAudio) ? 0 : this.BgmVolume;
                if (!tmp.isPlaying)
                {
                    tmp.Play();
                    tmp.mute = false;
                }
            }
            else
            {
                tmp.Stop();
            }
        }
    }

    /// <summary>
    /// 渐变值
    /// </summary>
    /// <param name="target"></param>
    /// <param name="duration"></param>
    /// <param name="restore"></param>
    /// <param name="delay"></param>
    /// <returns></returns>
    public Tween fadeBGMVolume(float target, float duration, bool restore = false, float delay = 0f)
    {
        // The target is capped at BgmVolume; for example, with BgmVolume 0.2 a target of 0.5
        // becomes 0.2. The tween reads the first tracked source and writes all tracked sources
        // through setBGMVolume. With restore, a second tween starts on completion and, after the
        // delay, returns to the volume read at call time; that second tween is not the one
        // returned.
        target = target > BgmVolume ? BgmVolume : target;
        float vol = getBGMVolume();
        Tween tween = DOTween.To(() => getBGMVolume(), x => setBGMVolume(x), target, duration);
        if (restore)
        {
            tween.OnComplete(() =>
            {
                Tween t = DOTween.To(() => getBGMVolume(), x => setBGMVolume(x), vol, duration);
                t.SetDelay(delay);
                Debug.Log("play back");
            });
        }
        return tween;
    }

    public void setBGMVolume(float target, string bgmName = "")
    {
        // The options check runs on every write, so while muted a tween toward any value still
        // writes 0.
        target = (!HelixSingleton<OptionSetting>.Instance.MainAudio || !HelixSingleton<OptionSetting>.Instance.BgmAudio) ? 0 : target;
        if (bgmName == string.Empty)
        {
            foreach (AudioSource a in bgm)
            {
                a.volume = target;
            }
        }
        else
        {
            // A named lookup matches tracked sources by clip name; when nothing matches, no volume
            // changes.
            AudioSource b = bgm.Find(o => o.clip.name == bgmName);
            if (b)
            {
                b.volume = target;
            }
        }
    }

    public float getBGMVolume(string bgmName = "")
    {
        // With no name, returns the first tracked source's volume, or 0 when nothing is tracked.
        float vol = 0;
        if (bgmName == string.Empty)
        {
            if (bgm.Count > 0)
            {
                vol = bgm[0].volume;
            }
        }
        else
        {
            AudioSource b = bgm.Find(o => o.clip.name == bgmName);
            if (b)
            {
                vol = b.volume;
            }
        }
        return vol;
    }

    /// <summary>
    /// 添加播放声音效特效
    /// </summary>
    /// <param name="soundPath"></param>
    /// <param name="parent"></param>
    /// <param name="loop"></param>
    public void playSound(string soundPath, GameObject parent, bool loop = false)
    {
        if (parent == null)
        {
            Debug.Log("parent null");
            return;
        }

        // Uses the parent's existing AudioSource and replaces its clip, without adding a
        // component. Volume is EffectVolume unless the main or SE switch is off.
        AudioSource source = parent.GetComponent<AudioSource>();

        if (source != null)
        {
            AudioClip clip = ResLoader.Load(soundPath) as AudioClip;
            source.clip = clip;
            source.loop = loop;
            source.Play();
            source.volume = (!HelixSingleton<OptionSetting>.Instance.MainAudio || !HelixSingleton<OptionSetting>.Instance.SeAudio) ? 0 : this.EffectVolume;
        }
        else
        {
            Debug.Log("can't find AudioSource");
        }
    }

    /// <summary>
    /// 角色语音 
    /// </summary>
    /// <param name="soundPath">语音路径</param>
    /// <param name="parent"></param>
    /// <param name="fixSetting">根据游戏设置 自动调整日语/中文</param>
    public void playCharacterSound(string soundPath, GameObject parent, bool fixSetting = true)
    {
        if (parent == null)
        {
            Debug.Log("parent null");
            return;
        }

        AudioSource source = parent.GetComponent<AudioSource>();

        if (source != null)
        {
            // When fixSetting is set, the path is moved between the se/voice/ch/ and se/voice/jp/
            // folders to match the language. Other languages keep the path. Voice never loops, and
            // its volume is CharacterVolume unless the main or voice switch is off.
            if (fixSetting)
            {
                if (HelixSingleton<OptionSetting>.Instance.language == OptionSetting.Language.jp)
                {
                    soundPath = soundPath.Replace("se/voice/ch/", "se/voice/jp/");
                }
                else if (HelixSingleton<OptionSetting>.Instance.language == OptionSetting.Language.cn)
                {
                    soundPath = soundPath.Replace("se/voice/jp/", "se/voice/ch/");
                }
            }

            AudioClip clip = ResLoader.Load(soundPath) as AudioClip;
            source.clip = clip;
            source.loop = false;
            source.Play();
            source.volume = (!HelixSingleton<OptionSetting>.Instance.MainAudio || !HelixSingleton<OptionSetting>.Instance.VoaAudio) ? 0 : this.CharacterVolume;
        }
        else
        {
            Debug.Log("can't find AudioSource");
        }
    }
}
