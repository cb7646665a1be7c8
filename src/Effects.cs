/*
 * Flag set of battle effects stored in a long. Many members are ORs of base bits, so a combined
 * effect can be tested against its parts with a bitwise AND.
 */
using System;

[Flags()]
public enum Effects : long
{
	None = 0L,
	Charge = 1L,
	MoveLimitation = 2L,
	BackLimitation = 4L,
	SkillLimitation = 8L,
	Crit = 16L,
	Force = 32L,
	/// <summary>
	/// Stay has the same value (2) as MoveLimitation, so the two compare equal.
	/// </summary>
	Stay = 2L,
	Back = 64L,
	Attacked = 128L,
	CastSkill = 256L,
	ForceCastSkill = 288L,
	Evade = 512L,
	BlockDeath = 1024L,
	CritDamage = 2048L,
	CriAttacked = 144L,
	ForceBack = 96L,
	Defence2 = 16777216L,
	ForceResist = 38L,
	Hp = 4096L,
	Damage = 16384L,
	Heal = 8192L,
	/// <summary>
	/// Stat changes add Up (1048576) or Down (524288) to a stat bit. For example, CritUp is 1048576
	/// + 16 (Crit) = 1048592.
	/// </summary>
	CritUp = 1048592L,
	CritDown = 524304L,
	EvadeUp = 1049088L,
	EvadeDown = 524800L,
	CritDamageUp = 1050624L,
	CritDamageDown = 526336L,
	Anti = 1073741824L,
	AntiEvade = 1073742336L,
	AntiEvadeUp = 1074790912L,
	AntiEvadeDown = 1074266624L,
	AntiCrit = 1073741840L,
	AntiCritUp = 1074790416L,
	AntiCritDown = 1074266128L,
	HpUp = 1052672L,
	HpDown = 528384L,
	Down = 524288L,
	Up = 1048576L,
	Attack = 2097152L,
	AttackUp = 3145728L,
	AttackDown = 2621440L,
	Defence1 = 8388608L,
	Defence1Up = 9437184L,
	Defence1Down = 8912896L,
	Defence2Up = 17825792L,
	Defence2Down = 17301504L,
	DefenceUp = 26214400L,
	DefenceDown = 25690112L,
	BackPower = 4194304L,
	BackPowerUp = 5242880L,
	BackPowerDown = 4718592L,
	BackDefence = 536870912L,
	BackDefenceUp = 537919488L,
	BackDefenceDown = 537395200L,
	Splash = 134217728L,
	Sp = 268435456L,
	SpUp = 269484032L,
	SpDown = 268959744L,
	/// <summary>
	/// DamageReduce has the same value as Anti, 1073741824.
	/// </summary>
	DamageReduce = 1073741824L,
	DamageReduceUp = 1074790400L,
	DamageReduceDown = 1074266112L,
	Freeze = 14L,
	Faint = 10L,
	Posion = 32768L,
	Burn = 65536L,
	Shield = 131072L,
	Paralysis = 40370176L,
	Blast = 262144L,
	/// <summary>
	/// Immune is Paralysis OR'd with Posion, Burn and Anti: 40370176 + 32768 + 65536 + 1073741824 =
	/// 1114210304.
	/// </summary>
	Immune = 1114210304L,
	Speed = 33554432L,
	SpeedUp = 34603008L,
	SpeedDown = 34078720L,
	AttackSpeed = 67108864L,
	AttackSpeedUp = 68157440L,
	AttackSpeedDown = 67633152L,
	/// <summary>
	/// OverTime is negative, so it sets bit 31 and every higher bit of the long. DamageOverTime
	/// adds Damage (16384), and HealOverTime adds Heal (8192).
	/// </summary>
	OverTime = -2147483648L,
	DamageOverTime = -2147467264L,
	HealOverTime = -2147475456L
}
