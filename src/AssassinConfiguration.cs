/*
 * Extends EnemyConfiguration with the assassin's weapon set, stored as combinable AssassinWeapons
 * bit flags.
 */
using UnityEngine;

public class AssassinConfiguration : EnemyConfiguration
{
	[Header("Weapons")]
	[EnumFlag]
	public AssassinWeapons weapons;
}
