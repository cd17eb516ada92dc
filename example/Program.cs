using System.Linq;
using UnityEngine;

// The start: it does Unity's part and no more. It creates the canvas, opens the game and plays as a
// player and Unity's physics would, printing what the screen would show.
class Program
{
	static GameControl2 game;

	static void Main ()
	{
		new GameObject ("Canvas").AddComponent<MyCanvas> ();
		game = View<GameView2>.GetInstance ().GetComponent<GameControl2> ();
		PlayerLoop.Run (1);
		Print ();

		Shoot (Vector2.up * -100);
		Say ("An aim pointing down fires nothing: " + game.ballNumText.text + " ready, velocity " + game.balls [0].rb2D.velocity.magnitude);

		while (game.enabled)
		{
			PlayRound ();
		}
		PlayerLoop.Run (1);
		GameSettlementView2 settlement = View<GameSettlementView2>.Current;
		Say ("Game over: " + settlement.scoreText.text + ", " + settlement.roundText.text + ", " + settlement.comboText.text + ", revive offered " + settlement.reviveGO.activeSelf);

		ShopView shop = View<ShopView>.GetInstance ();
		shop.items [1].Buy ();
		PlayerLoop.Run (0.1f);
		Say ("Shop: buying ball2 with " + shop.coinText.text + " coins spends nothing, the coins flash (alpha " + shop.coinText.color.a + ")");
		shop.items [9].Select ();
		Say ("Shop: selected " + shop.items.First (item => item.selected.activeSelf).shopThemeType);
	}

	// The player aims at the oldest box; each ball hits it, takes the props in its column on its way
	// up, hits a wall and lands below it. A popped-up ball and a split fake fly once more.
	static void PlayRound ()
	{
		Box2 target = game.boxes [0];
		Shoot ((Vector2)(target.transform.position - game.readyBalls [0].transform.position).normalized * 200);
		PlayerLoop.Run (0.1f * game.balls.Count + 0.1f);
		for (int pass = 0; game.readyBalls.Count < game.balls.Count; pass++)
		{
			foreach (Ball2 ball in game.balls.Except (game.readyBalls).ToArray ())
			{
				if (target)
				{
					ball.gameObject.SendMessage ("OnCollisionEnter2D", new Collision2D { gameObject = target.gameObject });
				}
				foreach (Prop prop in game.props.Where (p => p.X == target.X && pass == 0).ToArray ())
				{
					prop.gameObject.SendMessage ("OnTriggerEnter2D", ball.GetComponent<Collider2D> ());
				}
				ball.gameObject.SendMessage ("OnCollisionEnter2D", new Collision2D { gameObject = game.transform.Find ("WallTop").gameObject });
				foreach (TempBall tempBall in Object.FindObjectsOfType<TempBall> ())
				{
					Land (tempBall.GetComponent<Collider2D> (), tempBall.transform.localPosition.x);
				}
				Land (ball.GetComponent<Collider2D> (), target.transform.localPosition.x);
				PlayerLoop.Frame ();
			}
		}
		PlayerLoop.Run (0.3f);
		Say ("Tags: " + string.Join (" ", Object.FindObjectsOfType<HPTag> ().Where (t => t.GetType () != typeof (HPTag)).Select (t => t.numText.text)));
		PlayerLoop.Run (0.7f);
		Print ();
	}

	static void Shoot (Vector2 aim)
	{
		Touch (Vector2.zero, true);
		Touch (aim * -1, true);
		Touch (aim * -1, false);
	}

	static void Touch (Vector2 position, bool pressed)
	{
		Input.mousePosition = new Vector3 (position.x + 360, position.y + 640);
		Input.pressed = pressed;
		PlayerLoop.Frame ();
	}

	static void Land (Collider2D ball, float x)
	{
		ball.transform.localPosition = new Vector3 (x, -385);
		game.transform.Find ("Floor").gameObject.SendMessage ("OnTriggerEnter2D", ball);
	}

	static void Print ()
	{
		Say ("Round " + GameControl2.Round + ": balls " + game.ballNumText.text + ", score " + game.score + ", best combo " + GameControl2.Combo + ", coins " + GameData.Coin);
		foreach (Box2 box in game.boxes)
		{
			Say ("  box  column " + box.X + " row " + box.Y + " HP " + box.hpText.text);
		}
		foreach (Prop prop in game.props)
		{
			Say ("  prop column " + prop.X + " row " + prop.Y + " " + prop.type);
		}
	}

	static void Say (string line) => System.Console.WriteLine (line);
}
