/*
 * Shop screen: Show rewrites the coin count and refreshes every theme item; DoCoin blinks the
 * count out and back in over 0.2 seconds.
 */
using UnityEngine.UI;
using DG.Tweening;

public class ShopView : View<ShopView>
{
	public Text coinText;
	public ShopThemeItem[] items;

	public override void Show ()
	{
		base.Show ();
		Refresh ();
	}

	public void Refresh ()
	{
		coinText.text = GameData.Coin.ToString ();
		foreach (var item in items)
		{
			item.Refresh ();
		}
	}

	public void DoCoin ()
	{
		DOTween.Sequence ().Append (coinText.DOFade (0, 0.1f)).Append (coinText.DOFade (1, 0.1f));
	}
}
