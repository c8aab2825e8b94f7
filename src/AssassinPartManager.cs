/*
 * Applies a named assassin configuration after the base part setup: the first
 * AssassinConfiguration component whose configName matches sets which weapons are active on the
 * weapon Animator and the point value, zero when points are not awarded; no match leaves only the
 * base setup.
 */
using UnityEngine;

public class AssassinPartManager : EnemyPartManager
{
	public Transform weaponContainer;

	private Animator weaponAnim;

	public override void ConfigureByName(string name, bool awardsPoints)
	{
		base.ConfigureByName(name, awardsPoints);

		AssassinConfiguration[] configurations = GetComponents<AssassinConfiguration>();
		foreach (AssassinConfiguration configuration in configurations)
		{
			if (configuration.configName == name)
			{
				AssignWeapons(configuration.weapons);
				pointValue = awardsPoints ? configuration.pointValue : 0;
				return;
			}
		}
	}

	private void AssignWeapons(AssassinWeapons weapons)
	{
		// The Animator is looked up on first use and cached.
		if (weaponAnim == null) { weaponAnim = weaponContainer.gameObject.GetComponent<Animator>(); }
		weaponAnim.SetBool("BasicFireActive", (weapons & AssassinWeapons.BasicFire) != 0);
		weaponAnim.SetBool("TwinFireActive", (weapons & AssassinWeapons.TwinGuns) != 0);
		weaponAnim.SetBool("MissileActive", (weapons & AssassinWeapons.Missile) != 0);
		weaponAnim.SetBool("GrenadeActive", (weapons & AssassinWeapons.Grenade) != 0);
		weaponAnim.SetBool("MineActive", (weapons & AssassinWeapons.Mine) != 0);
		weaponAnim.SetBool("MinesActive", (weapons & AssassinWeapons.Mines) != 0);
	}
}
