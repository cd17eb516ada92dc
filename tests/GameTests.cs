/*
 * Plays the game the way a player would, and checks each rule through what the player can see or
 * what the game holds. Each test starts from cleared PlayerPrefs and no advert. The tests drive
 * the game only through simulated touches, frames run with PlayerLoop, and SendMessage calls
 * standing in for physics contacts. The helpers build on each other: Touch sets Input and runs one
 * frame, Drag chains three Touch calls, and Land puts a ball at floor height and fires the Floor
 * trigger. PlayUntilOver repeats shooting and landing until GameControl2 disables itself. The
 * tests share static state (PlayerPrefs, GameData, Time.timeScale, MyCanvas.Main), so the assembly
 * attribute turns off parallel runs.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test plays a new user's game as the start does: a MyCanvas, the game view, frames, Input and
// SendMessage for what the balls meet.
public class GameTests
{
	/// <summary>
	/// The GameControl2 of the current game view. Every NewGame replaces it, so the helpers always
	/// act on the latest game.
	/// </summary>
	private GameControl2 game;

	public GameTests ()
	{
		// With PlayerPrefs cleared, the GameData values that later asserts read (coins, bests,
		// game count, themes) start from a new user's values.
		PlayerPrefs.DeleteAll ();
		Vungle.advertAvailable = false;
		NewGame ();
	}

	private void NewGame ()
	{
		// FlashSpeed can leave timeScale at 5 in an earlier game, so the new game starts back at
		// normal speed.
		Time.timeScale = 1;
		if (MyCanvas.Main)
		{
			// Destroy is deferred to the end of the frame, so one frame runs before the new canvas
			// is made and MyCanvas.Main can point at it.
			Object.Destroy (MyCanvas.Main.gameObject);
		}
		PlayerLoop.Run (1);
		// Combo is static and outlives the destroyed game, so it is cleared by hand.
		GameControl2.Combo = 0;
		new GameObject ("Canvas").AddComponent<MyCanvas> ();
		// The frame after creation lets the new view run its first update before a test touches
		// it.
		game = View<GameView2>.GetInstance ().GetComponent<GameControl2> ();
		PlayerLoop.Run (1);
	}

	private void Touch (float x, float y, bool pressed)
	{
		// Test coordinates are relative to the screen centre; for example (0, -200) becomes mouse
		// position (360, 440).
		Input.mousePosition = new Vector3 (x + 360, y + 640);
		Input.pressed = pressed;
		PlayerLoop.Frame ();
	}

	// Touches the centre of the screen, drags to (x, y) and releases there.
	private void Drag (float x, float y)
	{
		Touch (0, 0, true);
		Touch (x, y, true);
		Touch (x, y, false);
	}

	private void Hit (Ball2 ball, Component other)
	{
		// Only gameObject is filled in, so the ball's handler can learn only what it hit.
		ball.gameObject.SendMessage ("OnCollisionEnter2D", new Collision2D { gameObject = other.gameObject });
	}

	private void Enter (Component trigger, Component ball)
	{
		// The trigger object receives the ball's collider, as the engine would report a ball
		// entering it.
		trigger.gameObject.SendMessage ("OnTriggerEnter2D", ball.GetComponent<Collider2D> ());
	}

	private void Land (Component ball, float x)
	{
		// y -385 is also the height where the tests add balls; x picks where along the floor the
		// ball lands.
		ball.transform.localPosition = new Vector3 (x, -385);
		Enter (game.transform.Find ("Floor"), ball);
	}

	private Prop AddProp (int column, Prop.PropType type)
	{
		game.AddProp (column, type);
		// AddProp returns nothing, so the new prop is taken as the last entry in props.
		return game.props.Last ();
	}

	private void PlayUntilOver ()
	{
		// Each pass shoots straight up, waits 0.1 s per ball to cover the launch spacing, lands
		// every ball at x 0, then waits a second for the next row. The loop ends when game over
		// disables GameControl2.
		while (game.enabled)
		{
			Drag (0, -200);
			PlayerLoop.Run (0.1f * game.balls.Count);
			game.balls.ForEach (ball => Land (ball, 0));
			PlayerLoop.Run (1);
		}
		PlayerLoop.Run (1);
	}

	private string[] Tags<T> () where T : HPTag
	{
		// Reads the shown text of every live tag of type T, for asserting on the popups.
		return Object.FindObjectsOfType<T> ().Select (tag => tag.numText.text).ToArray ();
	}

	[Fact]
	public void StartsWithOneBallAndAFirstRowInTheSelectedTheme ()
	{
		Assert.Equal ("x1", game.ballNumText.text);
		Assert.Single (game.balls);
		Assert.NotEmpty (game.boxes);
		Assert.All (game.boxes, box => Assert.Contains (box.hpText.text, new[] { "1", "2", "3" }));
		Assert.Single (game.props, prop => prop.type == Prop.PropType.Ball);
		int[] columns = game.boxes.Select (box => box.X).Concat (game.props.Select (prop => prop.X)).ToArray ();
		// Every box and prop must sit in its own column.
		Assert.Equal (columns.Length, columns.Distinct ().Count ());
		Assert.Equal ("bbt/ball/ball1", game.balls [0].ballImage.sprite.name);

		// SelectTheme is a bit mask: bit 4 gives sprite ball5, as bit 0 gave ball1.
		GameData.SelectTheme = 1 << 4;
		NewGame ();
		Assert.Equal ("bbt/ball/ball5", game.balls [0].ballImage.sprite.name);

		// Random picks an owned theme, never theme 1.
		GameData.ThemeList = 1 << 1 | 1 << 6;
		GameData.SelectTheme = 1 << 9;
		NewGame ();
		Assert.Equal (6, game.ballThemeIndex);
	}

	[Fact]
	public void DragAndReleaseLaunchEveryBallAlongTheAim ()
	{
		game.AddBall (new Vector3 (0, -385));
		game.AddBall (new Vector3 (0, -385));
		GameObject hint = game.transform.Find ("NewPlayControl").gameObject;
		Assert.True (hint.activeSelf);

		// The first three gestures aim up, aim nearly flat, and start at y 600. None of them
		// launches, so all three balls are still ready afterwards.
		Drag (0, 200);
		Drag (-100, 5);
		Touch (0, 600, true);
		Touch (0, 300, true);
		Touch (0, 300, false);
		Assert.Equal ("x3", game.ballNumText.text);
		Assert.Equal (3, game.readyBalls.Count);

		Drag (-200, -200);
		Vector2 first = game.balls [0].rb2D.velocity;
		// The shot goes opposite the pull at speed 8, with x/y equal to 200/205 rather than 1.
		Assert.Equal (200 / 205f, first.x / first.y, 3);
		Assert.Equal (8, first.magnitude, 3);
		Assert.Equal (Vector2.zero, game.balls [1].rb2D.velocity);
		Assert.False (hint.activeSelf);
		// Balls leave 0.1 s apart, so after 0.11 s only the second ball matches the first one's
		// velocity.
		PlayerLoop.Run (0.11f);
		Assert.Equal (first, game.balls [1].rb2D.velocity);
		Assert.Equal (Vector2.zero, game.balls [2].rb2D.velocity);
		PlayerLoop.Run (0.11f);
		Assert.Equal (first, game.balls [2].rb2D.velocity);
		Assert.Empty (game.readyBalls);
	}

	[Fact]
	public void TheFirstBallDownSetsTheLaunchPointAndTheLastEndsTheRound ()
	{
		game.AddBall (new Vector3 (0, -385));
		Drag (0, -200);
		PlayerLoop.Run (0.2f);
		Ball2 first = game.balls [0], second = game.balls [1];

		// A popped-up ball falling onto the floor is bounced back up and turned white instead of
		// landing.
		game.PopUp (second);
		second.rb2D.velocity = new Vector2 (1, -6);
		PlayerLoop.Frame ();
		Land (second, 0);
		Assert.Equal (new Vector2 (1, 6), second.rb2D.velocity);
		Assert.Equal (Color.white, second.ballImage.color);

		// The first landing alone doesn't end the round, so passRow stays 1.
		Land (first, 100);
		Assert.Equal (1, game.passRow);
		Land (second, -200);
		PlayerLoop.Run (1);
		// After the round ends, the second ball is moved to x 100, where the first ball came down.
		Assert.Equal (100, second.transform.localPosition.x, 3);
		Assert.Equal (2, game.passRow);
		Assert.Equal ("x2", game.ballNumText.text);
	}

	[Fact]
	public void HitsLowerHPScoreCountTheComboAndPraise ()
	{
		Ball2 ball = game.balls [0];
		Box2 box = game.AddBox (0, 2);
		Hit (ball, box);
		Assert.Equal ("1", box.hpText.text);
		Assert.Equal (1, game.score);
		// Score grows by the HP taken, and a -1 tag shows the loss.
		Assert.Contains ("-1", Tags<HPTag> ());
		Hit (ball, box);
		PlayerLoop.Frame ();
		Assert.DoesNotContain (box, game.boxes);
		Assert.Equal (2, game.combo);
		Assert.Contains ("2 COMBO", Tags<ComboTag> ());

		// With one ball, GOOD! comes on the sixth hit and only then.
		for (int i = 0; i < 3; i++)
		{
			Hit (ball, game.AddBox (1, 3));
		}
		Assert.Empty (Tags<EvaluateTag> ());
		Hit (ball, game.AddBox (1, 3));
		Hit (ball, game.AddBox (1, 3));
		Assert.Equal (new[] { "GOOD!" }, Tags<EvaluateTag> ());
	}

	[Fact]
	public void EachPropDoesItsEffectWhenABallEntersIt ()
	{
		Ball2 ball = game.balls [0];
		Prop pickup = game.props.Find (prop => prop.type == Prop.PropType.Ball);
		Drag (0, -200);
		Enter (pickup, ball);
		// Entering the same pickup twice still makes only one TempBall.
		Enter (pickup, ball);
		TempBall temp = Assert.Single (Object.FindObjectsOfType<TempBall> ());
		Land (temp, 50);
		Land (ball, 0);
		PlayerLoop.Run (0.5f);
		// Once landed, the temp ball joins balls as a real one, so the next round has two.
		Assert.Equal (2, game.balls.Count);
		Assert.Contains ("+1", Tags<AddBallTag> ());
		// Unity's overloaded bool turns false once the pickup is destroyed.
		Assert.False (pickup);

		Enter (AddProp (0, Prop.PropType.Coin), ball);
		Assert.Equal (1, GameData.Coin);

		// The % 7 keeps both new boxes inside the seven columns, next to the old box's column.
		Box2 old = game.boxes [0], a = game.AddBox ((old.X + 1) % 7, 6), b = game.AddBox ((old.X + 2) % 7, 6);
		string oldHP = old.hpText.text;
		Enter (AddProp (0, Prop.PropType.ClearRow), ball);
		Enter (AddProp (a.X, Prop.PropType.ClearCol), ball);
		// Box a lies in both the cleared row and column, so 6 drops to 4. Box b is hit only by the
		// row (6 to 5), and the old box in row 1 keeps its HP.
		Assert.Equal ("4", a.hpText.text);
		Assert.Equal ("5", b.hpText.text);
		Assert.Equal (oldHP, old.hpText.text);

		ball.rb2D.velocity = new Vector2 (6, 0);
		Enter (AddProp (1, Prop.PropType.Scatter), ball);
		// Scatter keeps the speed of 6 but turns the ball mostly upward.
		Assert.Equal (6, ball.rb2D.velocity.magnitude, 3);
		Assert.True (ball.rb2D.velocity.y > 5);

		Enter (AddProp (2, Prop.PropType.PopUp), ball);
		Assert.True (ball.popUp);
		Assert.Equal (Color.green, ball.ballImage.color);

		Prop split = AddProp (3, Prop.PropType.Split);
		Enter (split, ball);
		Ball2 fake = game.balls.Last ();
		Assert.True (fake.isFaker);
		// Split adds a faker at the prop's position with the same speed, and the faker is removed
		// when it lands.
		Assert.Equal (split.transform.position, fake.transform.position);
		Assert.Equal (6, fake.rb2D.velocity.magnitude, 3);
		Land (fake, 0);
		Assert.DoesNotContain (fake, game.balls);
	}

	[Fact]
	public void AFlatBounceGetsAScatterOnTheSideItHeadsToward ()
	{
		Ball2 ball = game.balls [0];
		Transform wall = game.transform.Find ("WallRight");
		int props = game.props.Count;
		ball.transform.localPosition = Vector3.up * 0;
		ball.rb2D.velocity = new Vector2 (6, 0.2f);
		Hit (ball, wall);
		Hit (ball, wall);
		// Two flat hits add no prop; the next two add exactly one Scatter, on the right at x 300
		// in row -3.
		Assert.Equal (props, game.props.Count);
		Hit (ball, wall);
		Hit (ball, wall);
		Prop scatter = Assert.Single (game.props.Skip (props));
		Assert.Equal (Prop.PropType.Scatter, scatter.type);
		Assert.Equal (300, scatter.transform.localPosition.x, 3);
		Assert.Equal (-3, scatter.Y);

		ball.rb2D.velocity = new Vector2 (-6, 0.5f);
		Hit (ball, wall);
		// Heading left puts the Scatter at x -300.
		Assert.Equal (-300, game.props.Last ().transform.localPosition.x, 3);
		ball.rb2D.velocity = new Vector2 (-6, 3);
		Hit (ball, wall);
		// With vy 3 the bounce isn't flat, so no third prop appears.
		Assert.Equal (props + 2, game.props.Count);
	}

	[Fact]
	public void ANewLineMovesOlderRowsDownAndDropsHitProps ()
	{
		Box2 old = game.boxes [0];
		float y = old.transform.position.y;
		Prop popUp = AddProp (0, Prop.PropType.PopUp);
		Drag (0, -200);
		Enter (popUp, game.balls [0]);

		// Speed-up is refused at 12 s and granted at 14 s. The ball is popped up, so its first
		// landing only bounces; the second lands and resets timeScale to 1.
		PlayerLoop.Run (12);
		game.FlashSpeed ();
		Assert.Equal (1, Time.timeScale);
		PlayerLoop.Run (2);
		game.FlashSpeed ();
		Assert.Equal (5, Time.timeScale);
		Land (game.balls [0], 0);
		Land (game.balls [0], 0);
		Assert.Equal (1, Time.timeScale);

		PlayerLoop.Run (1);
		Assert.Equal (2, game.passRow);
		// Each new line moves older rows down by 100 world units.
		Assert.Equal (y - 100, old.transform.position.y, 3);
		// A box's colour is GradeColorList[0] indexed by HP / 2.
		Assert.Equal (Box2.GradeColorList [0] [int.Parse (old.hpText.text) / 2], old.GetComponent<Image> ().color);
		Assert.Contains (game.boxes, box => box.Y == 2);
		Assert.False (popUp);
	}

	[Fact]
	public void GameOverBombsTheBoxesAndShowsTheSettlementWithTheBests ()
	{
		GameData.BBTMaxScore = 100;
		Hit (game.balls [0], game.AddBox (6, 3));
		PlayUntilOver ();
		GameSettlementView2 settlement = View<GameSettlementView2>.Current;
		Assert.Same (settlement, MyCanvas.Main.CurrentView);
		Assert.Empty (game.boxes);
		// The game's score of 1 from the single hit doesn't beat the stored best of 100.
		Assert.Equal ("SCORE 1 BEST 100", settlement.scoreText.text);
		Assert.Equal ("ROUND 7 BEST 7", settlement.roundText.text);
		Assert.Equal ("COMBO 1 BEST 1", settlement.comboText.text);
		// With no advert, no revive is offered and the game counts at once.
		Assert.False (settlement.reviveGO.activeSelf);
		Assert.Equal (1, GameData.GameCount);

		NewGame ();
		// Once a game has been counted, the aiming hint isn't shown again.
		Assert.False (game.transform.Find ("NewPlayControl").gameObject.activeSelf);
	}

	[Fact]
	public void WithAnAdvertTheSettlementOffersOneRevive ()
	{
		Vungle.advertAvailable = true;
		PlayUntilOver ();
		GameSettlementView2 settlement = View<GameSettlementView2>.Current;
		Assert.True (settlement.reviveGO.activeSelf);
		Assert.NotEmpty (game.boxes);
		// While a revive is still offered, the game isn't counted yet.
		Assert.Equal (0, GameData.GameCount);

		settlement.OnRevive ();
		Assert.IsType<GameView2> (MyCanvas.Main.CurrentView);
		Drag (0, -200);
		Assert.NotEqual (Vector2.zero, game.balls [0].rb2D.velocity);
		PlayUntilOver ();
		Assert.Same (settlement, MyCanvas.Main.CurrentView);
		// After the one revive is used, the second game over offers none and counts the game.
		Assert.False (settlement.reviveGO.activeSelf);
		Assert.Empty (game.boxes);
		Assert.Equal (1, GameData.GameCount);
	}

	[Fact]
	public void TheShopBuysAndSelectsThemesWithCoins ()
	{
		ShopView shop = View<ShopView>.GetInstance ();
		ShopThemeItem ball3 = shop.items [2];
		GameData.Coin = 199;
		ball3.Buy ();
		ball3.Select ();
		PlayerLoop.Run (0.1f);
		// A failed purchase fades the coin text, and selecting an unbought theme leaves
		// SelectTheme at bit 0.
		Assert.True (shop.coinText.color.a < 1);
		Assert.Equal (199, GameData.Coin);
		Assert.True (ball3.buyGO.activeSelf);
		Assert.Equal (1, GameData.SelectTheme);

		GameData.Coin = 250;
		ball3.Buy ();
		// 250 coins leave 50, so ball3 costs 200, one more than the 199 that failed. Buying also
		// selects it.
		Assert.Equal ("50", shop.coinText.text);
		Assert.False (ball3.buyGO.activeSelf);
		Assert.True (ball3.selected.activeSelf);
		Assert.False (shop.items [0].selected.activeSelf);
		NewGame ();
		Assert.Equal ("bbt/ball/ball3", game.balls [0].ballImage.sprite.name);

		shop = View<ShopView>.GetInstance ();
		shop.items [9].Select ();
		Assert.True (shop.items [9].selected.activeSelf);
	}

	[Fact]
	public void ColourHelpersRoundTripAndWrapTheHue ()
	{
		Assert.Equal ("#1E88E5", GameData.C2H (GameData.H2C ("#1E88E5")));
		// Hue 0.25 gives (0.5, 1, 0). Hues wrap by whole turns, so -0.25 gives the same colour as
		// 0.75.
		Assert.Equal (new Color (0.5f, 1, 0), GameData.GradientColor (0.25f));
		Assert.Equal (GameData.GradientColor (0.25f), GameData.GradientColor (1.25f));
		Assert.Equal (GameData.GradientColor (0.75f), GameData.GradientColor (-0.25f));
	}

	[Fact]
	public void TheDailyRewardDateReadsBackAfterTheCultureChanges ()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// de-DE and en-US order date parts differently, so reading back the same value shows
			// the stored form doesn't follow the current culture.
			CultureInfo.CurrentCulture = new CultureInfo ("de-DE");
			GameData.DailyRewardDate = new System.DateTime (2026, 3, 4, 6, 5, 4);
			CultureInfo.CurrentCulture = new CultureInfo ("en-US");
			Assert.Equal (new System.DateTime (2026, 3, 4, 6, 5, 4), GameData.DailyRewardDate);
		}
		finally
		{
			// The culture is restored so later tests keep their own formatting.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void Pos2RowAndPos2ColUndoThePlacement ()
	{
		for (int column = 0; column < 7; column++)
		{
			// AddProp places props in row 1, and both helpers must give back the column and that
			// row.
			Vector3 position = AddProp (column, Prop.PropType.Coin).transform.localPosition;
			Assert.Equal (column, GameControl2.Pos2Col (position));
			Assert.Equal (1, GameControl2.Pos2Row (position));
		}
	}
}
