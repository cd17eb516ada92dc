/*
 * Runs an action after the given number of seconds on a throwaway object, which destroys itself
 * once the action has run.
 */
using System.Collections;
using UnityEngine;

public class Timer : MonoBehaviour
{
	public static void DelayToDo (System.Action action, float seconds)
	{
		Timer timer = new GameObject ("Timer").AddComponent<Timer> ();
		timer.StartCoroutine (timer.Delay (action, seconds));
	}

	private IEnumerator Delay (System.Action action, float seconds)
	{
		yield return new WaitForSeconds (seconds);
		action ();
		Destroy (gameObject);
	}
}
