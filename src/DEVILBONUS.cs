/*
 * Bonus kinds numbered from 1, so Normal is 1 and BondTeam is 6.
 */
using System;

public enum DEVILBONUS
{
	Normal = 1,
	Single,
	Team,
	BondBattle,
	Class,
	BondTeam
}
