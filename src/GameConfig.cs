/*
 * Serializable data shapes that DataLoader fills from heroes.json. A HeroConfig holds skills, and
 * each skill has an id, an active flag, an effect, an optional bullet, a target filter defaulting
 * to InRange and a buff.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BuffConfig
{
    public Effect effect { get; set; }

    public BuffConfig()
    {
        effect = new Effect();
    }
}

[System.Serializable]
public class SkillConfig
{
    private int _id;
    public bool active { get; set; }
    public Effect effect { get; set; }
    /// <summary>
    /// Left null unless the data supplies one; bullet lookups skip null bullets.
    /// </summary>
    public Bullet bullet;
    public TargetFilter target = TargetFilter.InRange;
    public BuffConfig buff = new BuffConfig();

    public int id
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    public SkillConfig()
    {
        active = false;
        buff = new BuffConfig();
        effect = new Effect();
    }
}

[System.Serializable]
public class HeroConfig
{
    public List<SkillConfig> skills = new List<SkillConfig>();
    public HeroConfig() { }
}
