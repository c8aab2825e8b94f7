/*
 * A collectible pickup. On Start it sets an optional text label and shows only the effect children
 * that match its type. While it has a follower, it removes itself once the player gets far enough
 * ahead on the path. On its first qualifying trigger contact it plays a pickup animation and
 * raises one of five static delegates, chosen by which category the type belongs to. Other
 * components subscribe to those delegates, so the pickup never needs a reference to whoever
 * reacts.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUp : MonoBehaviour
{
	/// <summary>
	/// All five static events share this signature and pass the picked-up type, so one handler can
	/// serve several categories and branch on the type.
	/// </summary>
	public delegate void GotPowerUp( PowerUpType type );
	/// <summary>
	/// Used in Update. With the follower at 250, the pickup is destroyed once the player's path
	/// distance reaches 350.
	/// </summary>
	const float DESPAWN_DISTANCE = 100f;
	public PowerUpType type;
	[Tooltip( "If true the bike hitting the power up also picks it up." )]
	public bool bikeCanPickup = false;
	/// <summary>
	/// Stays null until AssignFollower is called. While it is null, Update never despawns the
	/// pickup and DestroyPowerUp destroys only this object.
	/// </summary>
	Follower follower;
	Animator anim;
	static Color ammoPowerColor = new Color( 0x90/(float)byte.MaxValue, 0x1D/(float)byte.MaxValue, 0xfe/(float)byte.MaxValue ); // 901DFE
	static Color gunPowerColor = new Color( 0xfe/(float)byte.MaxValue, 0, 0x0a/(float)byte.MaxValue ); // FE000A
	static Color sidearmPowerColor = new Color( 0xfe/(float)byte.MaxValue, 0xad/(float)byte.MaxValue, 0 ); // FEAD00
	public Text powerupTextField;

	/// <summary>
	/// These are static, so every pickup instance shares them. OnTriggerEnter invokes one of them
	/// per pickup, and subscribers attach handlers with +=.
	/// </summary>
	public static GotPowerUp gotHealthPowerUp;
	public static GotPowerUp gotAmmoPowerUp;
	public static GotPowerUp gotSidearmPowerUp;
	public static GotPowerUp gotMainGunPowerUp;
	public static GotPowerUp gotBikeUnlockKey;

	/// <summary>
	/// Set on the first qualifying contact so later trigger entries do nothing, even while the
	/// pickup animation is still playing.
	/// </summary>
	bool pickedUp = false;

	void Start()
	{
		anim = GetComponent<Animator>();

		if( powerupTextField != null )
		{
			AssignText();
		}

		// Only children of a child named "powerup" are toggled. If that child is missing, the
		// label set above is still applied.
		Transform effects = transform.Find( "powerup" );
		if( effects == null )
		{
			return;
		}

		// Every child ends up either active or inactive, so a child that matches no rule is
		// hidden. Weapon names are matched case-sensitively and key names in lower case.
		foreach( Transform child in effects )
		{
			bool shouldActivate = false;

			if( child.name.Contains( "Laser" ) && ((type == PowerUpType.SLaser) || (type == PowerUpType.MLaser)) )
			{
				shouldActivate = true;
			}
			else if( child.name.Contains( "Spread" ) && ((type == PowerUpType.SSpread) || (type == PowerUpType.MSpread)) )
			{
				shouldActivate = true;
			}
			else if( child.name.Contains( "Twin" ) && (type == PowerUpType.Twin) )
			{
				shouldActivate = true;
			}
			else if( child.name.Contains( "Burster" ) && (type == PowerUpType.Burster) )
			{
				shouldActivate = true;
			}
			else if( child.name.Contains( "Charge" ) && (type == PowerUpType.Handcannon) )
			{
				shouldActivate = true;
			}
			else if( child.name.Contains( "Flak" ) && (type == PowerUpType.Flak) )
			{
				shouldActivate = true;
			}
			else if( child.name.Contains( "MachineGun" ) && (type == PowerUpType.MachineGun) )
			{
				shouldActivate = true;
			}
			else if( type == PowerUpType.Key )
			{
				if( child.name.ToLower().Contains( "spartan" ) )
				{
					shouldActivate = (StageAdvancer.NextStage == 1);
				}
				else if( child.name.ToLower().Contains( "core" ) )
				{
					shouldActivate = (StageAdvancer.NextStage == 2);
				}
				else if( child.name.ToLower().Contains( "scarab" ) )
				{
					shouldActivate = (StageAdvancer.NextStage == 4);
				}
				else if( child.name.ToLower().Contains( "cyborg" ) )
				{
					shouldActivate = (StageAdvancer.NextStage == 5);
				}
			}

			child.gameObject.SetActive( shouldActivate );
		}
	}

	void Update()
	{
		// The bare follower test uses Unity's object truth check, so a follower that has been
		// destroyed counts as absent.
		if( (follower) && (Player.DistanceOnPath >= follower.DistanceOnPath + DESPAWN_DISTANCE) )
		{
			DestroyPowerUp();
		}
	}

	public void AssignFollower( Follower relativeFollower )
	{
		follower = relativeFollower;
	}

	public void DestroyPowerUp()
	{
		// When there is a follower, only the follower's game object is destroyed here and the
		// method returns without destroying this object directly.
		if( follower != null )
		{
			Destroy( follower.gameObject );
			return;
		}

		Destroy( gameObject );
	}

	/// <summary>
	/// Main-gun types get the gun colour, sidearm types the sidearm colour, and grenades and
	/// missiles the ammo colour. Missile and MachineGun both show "&lt;M&gt;" and differ only in
	/// colour. Health and Key types leave the field unchanged.
	/// </summary>
	void AssignText()
	{
		if( type == PowerUpType.Burster )
		{
			powerupTextField.text = "<B>";
			powerupTextField.color = gunPowerColor;
		}
		else if( type == PowerUpType.Flak )
		{
			powerupTextField.text = "<F>";
			powerupTextField.color = sidearmPowerColor;
		}
		else if( (type == PowerUpType.Grenade) || (type == PowerUpType.GrenadeLarge) )
		{
			powerupTextField.text = "<G>";
			powerupTextField.color = ammoPowerColor;
		}
		else if( type == PowerUpType.Handcannon )
		{
			powerupTextField.text = "<C>";
			powerupTextField.color = sidearmPowerColor;
		}
		else if( type == PowerUpType.MachineGun )
		{
			powerupTextField.text = "<M>";
			powerupTextField.color = gunPowerColor;
		}
		else if( (type == PowerUpType.Missile) || (type == PowerUpType.MissileLarge) )
		{
			powerupTextField.text = "<M>";
			powerupTextField.color = ammoPowerColor;
		}
		else if( type == PowerUpType.MLaser )
		{
			powerupTextField.text = "<L>";
			powerupTextField.color = gunPowerColor;
		}
		else if( type == PowerUpType.MSpread )
		{
			powerupTextField.text = "<W>";
			powerupTextField.color = gunPowerColor;
		}
		else if( type == PowerUpType.SLaser )
		{
			powerupTextField.text = "<L>";
			powerupTextField.color = sidearmPowerColor;
		}
		else if( type == PowerUpType.SSpread )
		{
			powerupTextField.text = "<S>";
			powerupTextField.color = sidearmPowerColor;
		}
		else if( type == PowerUpType.Twin )
		{
			powerupTextField.text = "<T>";
			powerupTextField.color = gunPowerColor;
		}
	}

	void OnTriggerEnter( Collider other )
	{
		if( pickedUp )
		{
			return;
		}

		// The hand is matched by the tag on the collider's own object. The bike is matched by the
		// tag on the attached rigidbody, so any collider belonging to the player's rigidbody
		// counts.
		if( (other.gameObject.tag == "Hand") || 
			(bikeCanPickup && (other.attachedRigidbody != null) && (other.attachedRigidbody.tag == "Player")) )
		{
			pickedUp = true;
			anim.SetTrigger( "IsPickedUp" );

			// Each type reaches at most one delegate. A type listed in no branch still plays the
			// animation but notifies no one.
			if( (type == PowerUpType.SmallHealth) || (type == PowerUpType.BigHealth) || (type == PowerUpType.MiniHealth) )
			{
				gotHealthPowerUp.Invoke( type );
			}
			else if( (type == PowerUpType.Missile) || (type == PowerUpType.Grenade) || 
				(type == PowerUpType.MissileLarge) || (type == PowerUpType.GrenadeLarge) )
			{
				gotAmmoPowerUp.Invoke( type );
			}
			else if( (type == PowerUpType.Burster) || (type == PowerUpType.MLaser) || (type == PowerUpType.MSpread) || 
				(type == PowerUpType.Twin) || (type == PowerUpType.MachineGun) )
			{
				gotMainGunPowerUp.Invoke( type );
			}
			else if( (type == PowerUpType.Flak) || (type == PowerUpType.SLaser) || (type == PowerUpType.SSpread) || 
				(type == PowerUpType.Handcannon) )
			{
				gotSidearmPowerUp.Invoke( type );
			}
			else if( (type == PowerUpType.Key) )
			{
				gotBikeUnlockKey.Invoke( type );
			}
		}
	}
}
