/*
 * The canvas that views are parented to, and the view shown last.
 */
using UnityEngine;

public class MyCanvas : MonoBehaviour
{
	public static MyCanvas Main = null;

	public View CurrentView { get; set; }

	void Awake ()
	{
		Main = this;
	}
}
