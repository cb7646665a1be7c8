/*
 * Describes one playable effect as serializable data: skeleton animation steps, particle spawns
 * before and during casting, screen shakes, a tint color, an icon path and an event delegate. The
 * nested Skeleton class maps its action enum to an animation name through a static table.
 * Particle.particleOf builds preset particles from a static table of creators. Clone first copies
 * every field with MemberwiseClone and then swaps each of the four lists for the result of
 * Cala.Clone, so the clone gets its own list objects. simpleClone keeps the copied list
 * references.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Newtonsoft.Json;
using UnityEngine.UI;

[Serializable]
public class Effect : ICloneable
{
    /// <summary>
    /// Settings for one screen shake. Every field is a value type, so MemberwiseClone gives a fully
    /// separate copy.
    /// </summary>
    [Serializable]
    public class ScreenShake : ICloneable
    {
        public float delta;
        public float delay;
        public float duration;
        public float decreaseFactor = 1f;
        public float shakeFactor = 1f;
        public float xUnit = 0.5f;
        public float yUnit = 0.5f;
		/// <summary>
		/// Excluded from both Unity serialization and JSON, so it is per-instance state that is
		/// never saved and resets to false after deserialization.
		/// </summary>
		[NonSerialized, JsonIgnore]
		public bool fold;

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
    [Serializable]
    public class Skeleton : ICloneable
    {
        /// <summary>
        /// Shared by all Skeleton instances. Every Type except None has an entry, so only None or
        /// an undefined cast value gives a null animation. Heal and Shoot both resolve to "shoot".
        /// </summary>
        static Dictionary<Type, string> animationDict = new Dictionary<Type, string>
        {
            { Type.Idle, "idle" }, { Type.Walk, "walk" }, { Type.Shoot, "shoot" }, 
            { Type.Attack, "attack1" }, { Type.Attack2, "attack2" }, { Type.CritAttack, "cri_attack" }, 
            { Type.Run, "run" }, { Type.Attacked, "attacked" },  { Type.CriAttacked, "cri_attacked" },  
            { Type.Skill, "skill" }, { Type.Skill2, "skill2" }, { Type.SkillLoop, "skill_loop" }, 
            { Type.Heal, "shoot" } , { Type.ComboSkill, "combo_skill"}, 
            { Type.Landing, "land" }, { Type.Death, "death" }
        };
		
        public Type action;
        public float duration;
        /// <summary>
        /// Defaults to 1 both here and in the constructor parameter, so the parameterless
        /// constructor and the three-argument one start from the same loop count.
        /// </summary>
        public int loop = 1;
        public bool forceResident;

        public Skeleton()
        {
        }

        public Skeleton(Type t, int l=1, float d=0)
        {
            action = t;
            loop = l;
            duration = d;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public string animation
        {
            get { return animationDict.ContainsKey(action) ? animationDict[action] : null; }
        }

        public enum Type
        {
            None = 0,
            Idle = 1,
            Walk = 2,
            Run = 3,
            Shoot = 4,
            Attack = 5,
            Attack2 = 6,
            CritAttack = 7,
            Attacked = 8,
            CriAttacked = 9,
            Skill = 10,
            SkillLoop = 11,
            Skill2 = 12,
            ComboSkill = 13,
            Heal = 14,
            Landing = 15,
            Death = 16,
        };
    }

    [Serializable]
    public class Audio : ICloneable
    {
        public AudioSource audio;
        public float delay;

        public object Clone()
        {
            // The copy shares the same AudioSource component as the original rather than getting a
            // new one.
            return this.MemberwiseClone();
        }
    }

    [Serializable]
    public class Particle : ICloneable
    {
        private delegate Particle EffectCreator();

        public Particle()
        {
        }

        public Particle(string p, string fn, bool f = false, float d = 0)
        {
            path = p;
            followNode = fn;
            follow = f;
            duration = d;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public enum Type
        {
            Anxious = 0,
            Surprise = 1,
            Frightened = 2,
            Sweating = 3,
            SmokeLong = 4,
            SmokeShort = 5,
            Sword_H= 6,
            Cure_H = 7,
            Swordwave = 8,
            Thunder = 9,
            Meteor = 10,
            Death = 11,
            Explosion = 12,
            Angry = 13,
            SkillActive = 14,
            Bond = 15,
        }

        public float duration;
        public float delay;
        public string followNode;
        public bool follow;
        public string path;

        /// <summary>
        /// Filled once by the static constructor before the first use of particleOf. Each of the 16
        /// Type values gets a creator.
        /// </summary>
        static Dictionary<Type, EffectCreator> creators;
        static Particle()
        {
            Dictionary<Type, EffectCreator> creatorList = new Dictionary<Type, EffectCreator>();
            creatorList.Add(Type.Anxious, () =>
                {
                    return new Particle("effect/emo/emo_nervous", "emo1");
                });
            creatorList.Add(Type.Frightened, () =>
                {
                    return new Particle("effect/emo/emo_tanhao", "emo2");
                });
            creatorList.Add(Type.Surprise, () =>
                {
                    return new Particle("effect/emo/emo_jingya", "emo2");
                });
            creatorList.Add(Type.Sweating, () =>
                {
                    return new Particle("effect/emo/emo_maohan", "emo2");
                });
            creatorList.Add(Type.SmokeShort, () =>
                {
                    // The two smoke presets are the only ones with a nonzero duration (0.4). None
                    // of the presets sets follow, so all of them use the default false.
                    return new Particle("effect/Character/smoke_short", "smoke", false, 0.4f);
                });
            creatorList.Add(Type.SmokeLong, () =>
                {
                    return new Particle("effect/Character/smoke_long", "smoke", false, 0.4f);
                });
            creatorList.Add(Type.Sword_H, () =>
            {
                return new Particle("effect/battle/Sword_H", "hitpoint");
            });
            creatorList.Add(Type.Cure_H, () =>
            {
                return new Particle("effect/battle/Cure_H", "hitpoint");
            });
            creatorList.Add(Type.Swordwave, () =>
            {
                return new Particle("effect/battle/Swordwave", "hitpoint");
            });
            creatorList.Add(Type.Thunder, () =>
            {
                return new Particle("effect/battle/Thunder", "root");
            });
            creatorList.Add(Type.Meteor, () =>
            {
                return new Particle("effect/battle/Meteor", "center");
            });
            creatorList.Add(Type.Death, () =>
            {
                return new Particle("effect/Character/Death", "hitpoint");
            });
            creatorList.Add(Type.Explosion, () =>
            {
                return new Particle("effect/battle/Explosion_1_H", "hitpoint");
            });
            creatorList.Add(Type.Angry, () =>
            {
                return new Particle("effect/emo/emo_qinjin", "emo1");
            });
            creatorList.Add(Type.SkillActive, () =>
            {
                return new Particle("effect/Character/StaUP", "hitpoint");
            });
            creatorList.Add(Type.Bond, () =>
            {
                return new Particle("effect/Character/Revive", "root");
            });
            creators = creatorList;
        }

        public static Particle particleOf(Type t)
        {
            // Each call runs the creator and returns a new Particle, so callers can change the
            // result without affecting later presets. An undefined cast value returns null.
            return creators.ContainsKey(t) ? creators[t]() : null;
        }
    }

    public int sourceEffect = -1;
	public List<Skeleton> skeletionAnimations = new List<Skeleton>();
	public List<Particle> particleAnimations = new List<Particle>();
    public List<Particle> particleBeforeCasting = new List<Particle>();
    public List<ScreenShake> screenShakes = new List<ScreenShake>();
    /// <summary>
    /// The color is kept as four public floats because heroColor is JsonIgnore. These fields are
    /// what gets serialized. Left unset they give Color(0,0,0,0), which is transparent black.
    /// </summary>
    public float r;
    public float g;
    public float b;
    public float a;
    [JsonIgnore]
    public Color heroColor
    {
        get { return new Color(r, g, b, a); }
        set { r = value.r; g = value.g; b = value.b; a = value.a; }
    }
    [JsonIgnore]
    public Spine.AnimationState.EventDelegate trigger;
    public string iconPath;
    [JsonIgnore]
    public GameObject icon
    {
        get { return null; }
        set
        {
            if (value == null)
            {
                iconPath=null;
            }
        }
    }

    [JsonIgnore]
    public bool hasSkeletonAnimation
    {
        get
        {
            // Returns false for a null list as well as an empty one.
            return skeletionAnimations != null && skeletionAnimations.Count > 0;
        }
    }

    [JsonIgnore]
    public bool forceResident
    {
        get
        {
            // True if any skeleton step is marked forceResident. This reads the list directly, so
            // a null skeletionAnimations throws NullReferenceException here, unlike
            // hasSkeletonAnimation.
            return skeletionAnimations.Find(s => s.forceResident) != null;
        }
    }

        
    public object Clone()
    {
        // MemberwiseClone copies every scalar field and shares every reference. The next four
        // lines then replace each list with what Cala.Clone returns. If that result is not the
        // expected list type, the "as" cast leaves the clone's list null.
        Effect clone = MemberwiseClone() as Effect;
        clone.skeletionAnimations = Cala.Clone(skeletionAnimations) as List<Skeleton>;
        clone.particleAnimations = Cala.Clone(particleAnimations) as List<Particle>;
        clone.particleBeforeCasting = Cala.Clone(particleBeforeCasting) as List<Particle>;
        clone.screenShakes = Cala.Clone(screenShakes) as List<ScreenShake>;

        // These copies repeat what MemberwiseClone already did, including iconPath.
        clone.r = r;
        clone.g = g;
        clone.b = b;
        clone.iconPath = iconPath;
        return clone;
    }

    //clone will have the same reference as origin
    public object simpleClone()
    {
        Effect clone = MemberwiseClone() as Effect;
        return clone;
    }
}
