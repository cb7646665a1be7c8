/// <summary>
/// Hero stats valued from 0 (FromString) to 26 (Shield). Most carry an EnumName pair made of a
/// short key, such as hp or atk, and a second string. Ten stats, such as TotalHp, have a second
/// string of the form str_10035, and the rest leave it empty. FromString, RemoteRange, RemoteAttack
/// and ShootInterval carry no tag.
/// </summary>
public enum HeroAttribute
{
	FromString,
	[EnumName("pos", "")]
	Position,
	[EnumName("speed", "")]
	Speed,
	[EnumName("hp", "str_10035")]
	TotalHp,
	[EnumName("exp", "")]
	Exp,
	[EnumName("atk", "str_10036")]
	Attack,
	[EnumName("dmg", "")]
	Damage,
	[EnumName("def1", "str_10034")]
	PhysicalDefence,
	[EnumName("def2", "str_10033")]
	SpellDefence,
	[EnumName("back_power", "str_10039")]
	BackPower,
	[EnumName("back_ratio", "str_10040")]
	BackDefence,
	[EnumName("critical", "str_10037")]
	Crit,
	[EnumName("anti_critical", "str_10038")]
	AntiCrit,
	[EnumName("evade", "str_10032")]
	Evade,
	[EnumName("anti_evade", "str_10031")]
	AntiEvade,
	[EnumName("arrow_id", "")]
	Bullet,
	RemoteRange,
	RemoteAttack,
	ShootInterval,
	[EnumName("dmg_reduce", "")]
	DamageTake,
	[EnumName("heal", "")]
	Heal,
	[EnumName("critical_damage", "")]
	CirtExtraDamage,
	[EnumName("damage", "")]
	ExtraDamage,
	[EnumName("current_hp", "")]
	Hp,
	[EnumName("Sp", "")]
	Sp,
	[EnumName("AttackSpeed", "")]
	AttackSpeed,
	[EnumName("Shield", "")]
	Shield
}
