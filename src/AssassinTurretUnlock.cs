/*
 * Unlocks the swivel on the basic turret or on both twin-gun turrets.
 */
using UnityEngine;

public class AssassinTurretUnlock : MonoBehaviour
{
	public TurretSwivel basicTurret;
	public TurretSwivel twinGunTurret1;
	public TurretSwivel twinGunTurret2;

	public void UnlockBasicTurret()
	{
		basicTurret.UnlockSwivel();
	}

	public void UnlockTwinGunTurrets()
	{
		twinGunTurret1.UnlockSwivel();
		twinGunTurret2.UnlockSwivel();
	}
}
