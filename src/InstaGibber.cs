/*
 * On collision, fires the OnInstaGib event of the struck rigidbody's object, if it has one.
 */
using UnityEngine;

public class InstaGibber : MonoBehaviour
{
	private void OnCollisionEnter(Collision collision)
	{
		if (collision.rigidbody != null)
		{
			collision.rigidbody.gameObject.GetComponent<OnInstaGib>()?.onInstaGib?.Invoke();
		}
	}
}
