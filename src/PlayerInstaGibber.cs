/*
 * The first player or hand trigger entry insta-gibs the player, and the flag blocks any repeat.
 */
using UnityEngine;

public class PlayerInstaGibber : MonoBehaviour
{
	private bool gibbedPlayer;

	private void OnTriggerEnter(Collider other)
	{
		if (!gibbedPlayer)
        {
			if (other.gameObject.tag == "Player" || other.gameObject.tag == "Hand")
			{
				gibbedPlayer = true;
				Player.Collision.InstaGib();
			}
		}			
	}
}
