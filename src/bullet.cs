/*
 * Holds a bullet's serializable settings, plus runtime links that Unity and Json.NET both leave
 * out, and spawns a BulletController from them. createBullet loads and instantiates the prefab and
 * sets its audio volume. It then passes the buff, target and penetration flag to the new
 * controller before initializing it.
 */
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Newtonsoft.Json;
using Object = UnityEngine.Object;

[Serializable]
public class Bullet : ICloneable
{

    public int id;
    public string path;
    public string targetEffectPath;


    [NonSerialized]
    [JsonIgnore]
    public Buff buff = null;

    [NonSerialized]
    [JsonIgnore]
    public HeroController lockedTarget;

    [NonSerialized]
    [JsonIgnore]
    public bool penetratable = false;

    [NonSerialized]
    [JsonIgnore]
    public bool lockTarget = false;

    [NonSerialized]
    [JsonIgnore]
    public Effect targetEffect = null;

    public Bullet()
    {
    }

    public object Clone()
    {
        // The copy is shallow, so it shares the buff, lockedTarget and targetEffect references.
        return MemberwiseClone();
    }

    public BulletController createBullet(HeroController hero)
    {

        // Turns an asset path into a Resources path: "Assets/Resources/fx/b1.prefab" becomes
        // "fx/b1".
        string temp = this.path.Replace("Assets/Resources/", string.Empty).Replace(".prefab", string.Empty);
        GameObject obj = Object.Instantiate(ResLoader.Load(temp)) as GameObject;
        AudioSource[] audios = obj.GetComponentsInChildren<AudioSource>();
        foreach (AudioSource item in audios)
        {
            // The volume is 0 if either the main or the sound-effect audio option is off.
            item.volume = !HelixSingleton<OptionSetting>.Instance.MainAudio || !HelixSingleton<OptionSetting>.Instance.SeAudio ? 0 : AudioManager.Instance.EffectVolume;
        }

        BulletController bullet = obj.AddComponent<BulletController>();
        bullet.buff = buff;
        bullet.lockedTarget = lockedTarget;
        if (penetratable)
        {
            bullet.penetratable = penetratable;
        }

        bullet.init(hero, null);

        return bullet;
    }
}
