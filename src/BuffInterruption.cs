/*
 * Static extension helpers over the Effects flags: a table of blocking rules and a table of icon
 * names. prevent and interrupt apply the same test to the same table. icon looks up a sprite name
 * by exact effect value.
 */
using System.Collections.Generic;

public static class BuffInterruption
{
    /// <summary>
    /// Each key effect blocks any effect in its value mask; for example, BackLimitation blocks
    /// Attacked, Crit and Back. Keys are matched by bit overlap, so a combined effect can trigger
    /// several rules.
    /// </summary>
    private static Dictionary<Effects, Effects> conf = new Dictionary<Effects, Effects>
    {
        {
            Effects.BackLimitation,
            (Effects.Attacked | Effects.Crit | Effects.Back)
        },
        {
            Effects.Back,
            Effects.CastSkill
        },
        {
            Effects.ForceCastSkill,
            (Effects.MoveLimitation | Effects.Crit | Effects.Attacked | Effects.Back)
        },
        {
            Effects.ForceBack,
            Effects.ForceCastSkill
        },
        {
            Effects.ForceResist,
            Effects.ForceBack
        }
    };

    /// <summary>
    /// Lookup is by exact value. Effects that are not listed get an empty icon name.
    /// </summary>
    private static Dictionary<Effects, string> icons = new Dictionary<Effects, string>
    {
        {
            Effects.AttackUp,
            "AttackUp"
        },
        {
            Effects.AttackDown,
            "AttackDown"
        },
        {
            Effects.AttackSpeedDown,
            "AttackSpeedDown"
        },
        {
            Effects.AttackSpeedUp,
            "AttackSpeedUp"
        },
        {
            Effects.BackPowerDown,
            "BackPowerDown"
        },
        {
            Effects.BackPowerUp,
            "BackPowerUp"
        },
        {
            Effects.Burn,
            "Burn"
        },
        {
            Effects.Defence1Down,
            "Defence1Down"
        },
        {
            Effects.Defence2Down,
            "Defence2Down"
        },
        {
            Effects.DefenceDown,
            "DefenceDown"
        },
        {
            Effects.Defence1Up,
            "Defence1Up"
        },
        {
            Effects.Defence2Up,
            "Defence2Up"
        },
        {
            Effects.DefenceUp,
            "DefenceUp"
        },
        {
            Effects.Faint,
            "Faint"
        },
        {
            Effects.Paralysis,
            "Paralysis"
        },
        {
            Effects.Posion,
            "Posion"
        },
        {
            Effects.SpeedDown,
            "SpeedDown"
        },
        {
            Effects.SpeedUp,
            "SpeedUp"
        },
        {
            Effects.Freeze,
            "Freeze"
        },
        {
            Effects.AntiCritDown,
            "AntiCritDown"
        },
        {
            Effects.AntiCritUp,
            "AntiCritUp"
        },
        {
            Effects.AntiEvadeDown,
            "AntiEvadeDown"
        },
        {
            Effects.AntiEvadeUp,
            "AntiEvadeUp"
        },
        {
            Effects.CritDown,
            "CritDown"
        },
        {
            Effects.CritUp,
            "CritUp"
        },
        {
            Effects.EvadeDown,
            "EvadeDown"
        },
        {
            Effects.EvadeUp,
            "EvadeUp"
        },
        {
            Effects.BackLimitation,
            "BackLimitation"
        },
        {
            Effects.Shield,
            "Shield"
        },
        {
            Effects.Immune,
            "Immune"
        }
    };

    /// <summary>
    /// Returns true when eff overlaps some rule key and that rule's mask overlaps eff2. For
    /// example, eff ForceBack with eff2 ForceCastSkill hits the ForceBack rule. A zero on either
    /// side always gives false.
    /// </summary>
    public static bool prevent(this Effects eff, Effects eff2)
    {
        foreach (KeyValuePair<Effects, Effects> keyValuePair in BuffInterruption.conf)
        {
            if ((eff & keyValuePair.Key) != 0 && (keyValuePair.Value & eff2) != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Runs the identical test on the same table, so for the same arguments it returns exactly what
    /// prevent returns.
    /// </summary>
    public static bool interrupt(this Effects eff, Effects eff2)
    {
        foreach (KeyValuePair<Effects, Effects> keyValuePair in BuffInterruption.conf)
        {
            if ((eff & keyValuePair.Key) != 0 && (keyValuePair.Value & eff2) != 0)
            {
                return true;
            }
        }
        return false;
    }

    public static string icon(this Effects eff)
    {
        // For example, Burn gives "Burn". A combined value gives empty unless it equals a listed
        // key.
        return (!BuffInterruption.icons.ContainsKey(eff)) ? string.Empty : BuffInterruption.icons[eff];
    }
}
