/*
 * Names the panel GameMenu returns to when backing out of this one.
 */
using UnityEngine;

public class MenuInfo : MonoBehaviour
{
	public GameObject previousMenu;
}
