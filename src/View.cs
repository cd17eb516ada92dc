/*
 * Show activates a view, brings it to the front and makes it the canvas's current view; View<T>
 * builds one instance per type from the type's name and shows it on every GetInstance.
 */
using UnityEngine;

public class View : MonoBehaviour
{
	public virtual void Show ()
	{
		gameObject.SetActive (true);
		transform.SetAsLastSibling ();
		MyCanvas.Main.CurrentView = this;
	}
}

public class View<T> : View where T : View
{
	public static T Current = null;

	public static T GetInstance ()
	{
		if (!Current)
		{
			Current = PrefabManager.New (typeof (T).Name).GetComponent<T> ();
			Current.transform.SetParent (MyCanvas.Main.transform, false);
		}
		Current.Show ();
		return Current;
	}
}
