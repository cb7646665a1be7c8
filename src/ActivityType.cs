public enum ActivityType
{
	/// <summary>
	/// Battle event codes run from 0 (None) to 32 (EnemyMateDamaged); adding a member mid-list renumbers
	/// the rest.
	/// </summary>
	None,
	Frame,
	Second,
	Move,
	BuffStarted,
	BuffInterrupted,
	BuffEnabled,
	BuffEnded,
	HpChange,
	HpWillChange,
	SkillWillCast,
	SkillCasted,
	SkillUpdate,
	ActiveSkillWillCast,
	ActiveSkillCasted,
	ActiveSkillInterrupted,
	BattleBegin,
	HeroDie,
	TeamMateDie,
	EnemyDie,
	TeamMateAdded,
	WillLoseEffect,
	DidLoseEffect,
	NewWave,
	AnimationEvent,
	Crited,
	CritedAttacked,
	Killed,
	HitTarget,
	Evade,
	BondJoined,
	TeamMateDamaged,
	EnemyMateDamaged
}
