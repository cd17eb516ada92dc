/*
 * End-of-game screen: Show lifts the stored bests for score, round and combo to this game's values
 * and prints each with its best; both buttons hide it and hand control back to GameControl2.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSettlementView2 : View<GameSettlementView2>
{
	public Text scoreText;
	public Text roundText;
	public Text comboText;
	public GameObject reviveGO;

	public override void Show ()
	{
		base.Show ();

		GameData.BBTMaxScore = Mathf.Max (GameData.BBTMaxScore, GameControl2.Score);
		GameData.BBTMaxRound = Mathf.Max (GameData.BBTMaxRound, GameControl2.Round);
		GameData.BBTMaxCombo = Mathf.Max (GameData.BBTMaxCombo, GameControl2.Combo);
		scoreText.text = "SCORE " + GameControl2.Score + " BEST " + GameData.BBTMaxScore;
		roundText.text = "ROUND " + GameControl2.Round + " BEST " + GameData.BBTMaxRound;
		comboText.text = "COMBO " + GameControl2.Combo + " BEST " + GameData.BBTMaxCombo;

		// With the revive used or not offered, the game has ended for good.
		bool revived = GameControl2.Instance.revived;
		reviveGO.SetActive (!revived);
		if (revived)
		{
			// GameCount, which NewPlayControl reads, rises here only once the revive has been
			// spent.
			GameData.GameCount++;
		}
	}

	public void OnRevive ()
	{
		gameObject.SetActive (false);
		// The game view is shown again first, so it is the canvas's current view when play
		// resumes.
		View<GameView2>.GetInstance ();
		GameControl2.Instance.DoRevive ();
	}

	public void OnGiveUp ()
	{
		gameObject.SetActive (false);
		GameControl2.Instance.DoOver ();
	}
}
