// Stand-in for DOTween (DG.Tweening): the tweens the game calls. A tween starts on the next frame
// and plays over the stand-in player loop by scaled time, until its target is destroyed; a
// Sequence plays its tweens one after another.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public class Tween
	{
		private float duration;
		private System.Func<System.Action<float>> begin;
		protected System.Action onComplete;
		internal bool inSequence;

		internal Tween (Object target, float duration, System.Func<System.Action<float>> begin)
		{
			this.duration = duration;
			this.begin = begin;
			PlayerLoop.StartCoroutine (target, Play (true));
		}

		public Tween OnComplete (System.Action action)
		{
			onComplete = action;
			return this;
		}

		internal virtual IEnumerator Play (bool alone)
		{
			yield return null;
			if (alone && inSequence)
			{
				yield break;
			}
			System.Action<float> set = begin ();
			for (float t = 0; t < duration; t += Time.deltaTime)
			{
				// Progress here is linear, whereas DOTween applies its default ease, OutQuad, to
				// tweens that are given no ease.
				set (t / duration);
				yield return null;
			}
			set (1);
			onComplete?.Invoke ();
		}
	}

	public class Sequence : Tween
	{
		private List<Tween> tweens = new List<Tween> ();

		internal Sequence () : base (null, 0, null)
		{
		}

		public Sequence Append (Tween tween)
		{
			tween.inSequence = true;
			tweens.Add (tween);
			return this;
		}

		internal override IEnumerator Play (bool alone)
		{
			yield return null;
			foreach (Tween tween in tweens)
			{
				for (IEnumerator play = tween.Play (false); play.MoveNext ();)
				{
					yield return null;
				}
			}
			onComplete?.Invoke ();
		}
	}

	public static class DOTween
	{
		public static Sequence Sequence () => new Sequence ();
	}

	public static class ShortcutExtensions
	{
		public static Tween DOFade (this Graphic graphic, float alpha, float duration) => new Tween (graphic, duration, () =>
		{
			float from = graphic.color.a;
			return k => graphic.color.a = from + (alpha - from) * k;
		});

		public static Tween DOLocalMove (this Transform transform, Vector3 to, float duration) => new Tween (transform, duration, () =>
		{
			Vector3 from = transform.localPosition;
			return k => transform.localPosition = from + (to - from) * k;
		});

		public static Tween DOLocalMoveY (this Transform transform, float y, float duration) => new Tween (transform, duration, () =>
		{
			float from = transform.localPosition.y;
			return k => transform.localPosition.y = from + (y - from) * k;
		});
	}
}
