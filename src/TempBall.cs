/*
 * A ball body set moving straight down at speed 5 on its first frame.
 */
using UnityEngine;

public class TempBall : MonoBehaviour
{
	public Rigidbody2D rb2D;

	void Start ()
	{
		rb2D.velocity = Vector2.down * 5;
	}
}
