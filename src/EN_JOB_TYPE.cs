namespace SampleClassLibrary.HelixPropertyLibrary.HelixCardXml
{
	/// <summary>
	/// HeroCard.classId values: warrior 1, archer 2, knight 5, mage 6; 3 is the id left for Berserker.
	/// </summary>
	public enum EN_JOB_TYPE
	{
		Saber = 1,
		Archer = 2,
		Berserker = 3,
		Lancer = 5,
		Caster = 6
	}
}
