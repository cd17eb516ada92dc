/*
 * Visible only while GameCount is zero; each shot hides it, and the end of each shot checks the
 * count again.
 */
using UnityEngine;

public class NewPlayControl : MonoBehaviour
{
	private static NewPlayControl Instance = null;

	void Awake ()
	{
		Instance = this;
		OnOneShotEnd ();
	}

	public static void OnOneShotStart ()
	{
		Instance.gameObject.SetActive (false);
	}

	public static void OnOneShotEnd ()
	{
		Instance.gameObject.SetActive (GameData.GameCount == 0);
	}
}
