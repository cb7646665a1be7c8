/*
 * Holds a plain copy of a HeroController's state, taken through a write-only property; a null
 * controller leaves every field at its default.
 */
using UnityEngine;

public class HeroSnapshoot {
    public HeroController hero
    {
        set
        {
            if (value != null)
            {
                this.dead = value.dead;
                this.id = value.card.hero.heroid;
                this.hp = value.currentHp;
                // sp is 1 when the hero has no skill.
                this.sp = value.skill != null ? value.skill.progress : 1f;
                this.totalHp = value.totalHp;
            }
        }
    }

    public HeroSnapshoot(HeroController hero)
    {
        this.hero = hero;
    }
    public bool dead;
    public int id;
    public float hp;
    public float totalHp;
    public float sp;
}
