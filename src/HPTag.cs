/*
 * Shows a short floating text that fades in and out over 0.6 seconds while rising 30 units, then
 * destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HPTag : MonoBehaviour 
{
	public Text numText;

	void Start () 
	{
		DOTween.Sequence ().Append (numText.DOFade (1, 0.3f)).Append (numText.DOFade (0, 0.3f));
		transform.DOLocalMoveY (transform.localPosition.y + 30, 0.6f).OnComplete (() =>
			{
				Destroy(gameObject);
			});
	}

	public void SetContent(Color c, string s)
	{
		numText.color = c;
		numText.text = s;
	}

	public void SetLocalPosition(Transform par, Vector3 pos)
	{
		// A null parent keeps the current one and only moves the tag.
		if (par != null)
		{
			transform.SetParent (par, false);
		}
		transform.localPosition = pos;
	}

	public static HPTag Create(Color c, string s)
	{
		HPTag hpTag = PrefabManager.New ("HPTag").GetComponent<HPTag> ();
		hpTag.SetContent (c, s);
		return hpTag;
	}
}
