/*
 * Turns a trigger into a named message to a target, leaving the entering collider in a static.
 */
using UnityEngine;

public class ColliderMessage : MonoBehaviour
{
	public static Collider2D TriggerCollision2D = null;

	public GameObject target;
	public string message;

	void OnTriggerEnter2D (Collider2D other)
	{
		TriggerCollision2D = other;
		target.SendMessage (message);
	}
}
