/*
 * Builds a tag of the given text in one fixed colour, 200 units up, above the combo tags at 100.
 */
using UnityEngine;

public class EvaluateTag : HPTag
{
	public static EvaluateTag Create (string s)
	{
		EvaluateTag tag = PrefabManager.New ("EvaluateTag").GetComponent<EvaluateTag> ();
		tag.SetContent (GameData.H2C ("#FFD23F"), s);
		tag.SetLocalPosition (GameControl2.Instance.transform, Vector3.up * 200);
		return tag;
	}
}
