/*
 * Gives on-screen feedback for pickups. While enabled it listens to four of the PowerUp delegates,
 * all except the key delegate, and maps the picked-up type to an overlay animator trigger. For
 * grenade and missile ammo it also plays a voice clip chosen from the saved language.
 */
using UnityEngine;

public class PowerUpOverlayEffects : MonoBehaviour
{
	public AudioSource source;
	Animator overlayAnim;
	public AudioClip grenadeClip;
	public AudioClip grenadeClipJP;
	public AudioClip missileClip;
	public AudioClip missileClipJP;

	void OnEnable()
	{
		// The animator is fetched once, before subscribing, so it is already cached when the first
		// event arrives.
		if( overlayAnim == null )
		{
			overlayAnim = GetComponent<Animator>();
		}

		PowerUp.gotAmmoPowerUp += GotPowerUp;
		PowerUp.gotHealthPowerUp += GotPowerUp;
		PowerUp.gotMainGunPowerUp += GotPowerUp;
		PowerUp.gotSidearmPowerUp += GotPowerUp;
	}

	/// <summary>
	/// Removing the same method that OnEnable added keeps the subscriptions paired, so a disabled
	/// overlay receives no calls and re-enabling it does not subscribe twice.
	/// </summary>
	void OnDisable()
	{
		PowerUp.gotAmmoPowerUp -= GotPowerUp;
		PowerUp.gotHealthPowerUp -= GotPowerUp;
		PowerUp.gotMainGunPowerUp -= GotPowerUp;
		PowerUp.gotSidearmPowerUp -= GotPowerUp;
	}

	void GotPowerUp( PowerUpType type )
	{
		if( (type == PowerUpType.SmallHealth) || (type == PowerUpType.BigHealth) || (type == PowerUpType.MiniHealth) )
		{
			overlayAnim.SetTrigger( "GotHealth" );
		}
		else if( (type == PowerUpType.Grenade) || (type == PowerUpType.Missile) || (type == PowerUpType.MissileLarge) || (type == PowerUpType.GrenadeLarge) )
		{
			overlayAnim.SetTrigger( "GotAmmo" );

			if ( (type == PowerUpType.Grenade) || (type == PowerUpType.GrenadeLarge) )
            {
				// These are two separate checks. For a language that is neither English nor
				// Japanese, source keeps whatever clip it last had and plays that.
				if(DataManager.saveData.language == (int)LanguageId.English)
					source.clip = grenadeClip;
				if(DataManager.saveData.language == (int)LanguageId.Japanese)
					source.clip = grenadeClipJP;

				source.Play();
			}
			else
            {
				if(DataManager.saveData.language == (int)LanguageId.English)
					source.clip = missileClip;
				if(DataManager.saveData.language == (int)LanguageId.Japanese)
					source.clip = missileClipJP;

                source.Play();
			}
		}
		else if( (type == PowerUpType.Flak) || (type == PowerUpType.Handcannon) || (type == PowerUpType.SLaser) || (type == PowerUpType.SSpread) )
		{
			overlayAnim.SetTrigger( "GotSidearm" );
		}
		else if( (type == PowerUpType.Burster) || (type == PowerUpType.MLaser) || (type == PowerUpType.MSpread) || (type == PowerUpType.Twin) || (type == PowerUpType.MachineGun) )
		{
			overlayAnim.SetTrigger( "GotGun" );
		}
	}
}
