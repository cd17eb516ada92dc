/*
 * A pickup or power-up on the board: it stays listed in GameControl2.props while alive and, when a
 * ball enters its trigger, hands GameControl2 the effect for its type.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Prop : MonoBehaviour
{
	public enum PropType
	{
		Ball,
		Coin,
		/// <summary>
		/// ClearRow is pinned to 3, so 2 has no name and the members after it take the values 4 to
		/// 7.
		/// </summary>
		ClearRow = 3,
		ClearCol,
		Scatter,
		PopUp,
		Split
	}

	public PropType type;
	public int X;
	public int Y;
	public int hitCount = 0;

	public static Prop Create (PropType type)
	{
		Prop prop = PrefabManager.New ("Prop").GetComponent<Prop> ();
		prop.type = type;
		prop.GetComponent<Image> ().sprite = SpriteManager.Load ("bbt/prop/" + type);
		return prop;
	}

	void Awake ()
	{
		GameControl2.Instance.props.Add (this);
	}

	void OnDestroy ()
	{
		GameControl2.Instance.props.Remove (this);
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		Ball2 ball = other.GetComponent<Ball2> ();
		// Colliders without a Ball2, such as a TempBall's, are ignored and are not counted as
		// hits.
		if (!ball)
		{
			return;
		}

		hitCount++;
		GameControl2 game = GameControl2.Instance;
		switch (type)
		{
		case PropType.Ball:
		case PropType.Coin:
			// A pickup is taken once; it fades out as later balls pass it.
			if (hitCount == 1)
			{
				game.OnPropTrigger (type, transform.localPosition);
				SoundManager.Play (SoundManager.SoundType.getItem, 1);
				FadeOut ();
			}
			break;
		// These types act on every ball that enters, not only on the first.
		case PropType.ClearRow:
			game.ClearRow (Y);
			break;
		case PropType.ClearCol:
			game.ClearCol (X);
			break;
		case PropType.Scatter:
			game.Scatter (ball);
			break;
		case PropType.PopUp:
			game.PopUp (ball);
			break;
		case PropType.Split:
			game.Split (ball, this);
			break;
		}
	}

	public void FadeOut ()
	{
		GetComponent<Image> ().DOFade (0, 0.3f).OnComplete (() =>
			{
				Destroy (gameObject);
			});
	}
}
