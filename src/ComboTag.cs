/*
 * Builds a white tag such as "5 COMBO", 100 units above the game's origin.
 */
using UnityEngine;

public class ComboTag : HPTag
{
	public static ComboTag Create (int combo)
	{
		ComboTag tag = PrefabManager.New ("ComboTag").GetComponent<ComboTag> ();
		tag.SetContent (Color.white, combo + " COMBO");
		tag.SetLocalPosition (GameControl2.Instance.transform, Vector3.up * 100);
		return tag;
	}
}
