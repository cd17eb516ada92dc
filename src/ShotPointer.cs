/*
 * Stretches the pointer along y: a power of 0.5 gives a y scale of 1.5.
 */
using UnityEngine;

public class ShotPointer : MonoBehaviour
{
	public void Set (float power)
	{
		transform.localScale = new Vector3 (1, 1 + power, 1);
	}
}
