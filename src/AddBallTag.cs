/*
 * Shows white text at a chosen local position under a given parent.
 */
using UnityEngine;

public class AddBallTag : HPTag
{
	public void Set (Transform par, Vector3 pos, string s)
	{
		SetContent (Color.white, s);
		SetLocalPosition (par, pos);
	}
}
