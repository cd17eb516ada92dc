/*
 * A player ball: each box it strikes loses one HP and adds to the combo, and its other collisions
 * are counted toward a scatter check.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Ball2 : MonoBehaviour
{
	public Rigidbody2D rb2D;
	public Image ballImage;
	public int hitWallCount = 0;
	public bool popUp = false;
	public bool isFaker = false;
	public Vector2 lastVelocity;

	public static Ball2 Create ()
	{
		Ball2 ball = PrefabManager.New ("Ball2").GetComponent<Ball2> ();
		// Theme index 0 loads ball1, as the sprite names count from one.
		ball.ballImage.sprite = SpriteManager.Load ("bbt/ball/ball" + (GameControl2.Instance.ballThemeIndex + 1));
		return ball;
	}

	void FixedUpdate ()
	{
		lastVelocity = rb2D.velocity;
	}

	void OnCollisionEnter2D (Collision2D collision)
	{
		Box2 box = collision.gameObject.GetComponent<Box2> ();
		if (box)
		{
			box.DoDamage (1);
			GameControl2.Instance.AddCombo ();
		} else if (++hitWallCount >= 3)
		{
			GameControl2.Instance.CheckAddScatter (this);
		}
	}

	public void FadeOut ()
	{
		ballImage.DOFade (0, 0.3f).OnComplete (() =>
			{
				Destroy (gameObject);
			});
	}
}
