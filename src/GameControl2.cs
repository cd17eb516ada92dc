/*
 * Runs one shooting round. Update turns mouse presses into an aim vector, doShot launches every
 * ball along it, and trigger callbacks report balls landing and props being hit. When every ball
 * is back in readyBalls, delayAddBall absorbs collected bonus balls, ends the shot, and then
 * either spawns a new row through AddLineBox or starts the game-over path. Input is mapped into a
 * 720 by 1280 space centered on zero, and boxes and props share a 100-unit grid that Pos2Row and
 * Pos2Col invert. The shotting flag blocks aiming and firing from launch until delayAddBall
 * finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameControl2 : MonoBehaviour
{
	public static GameControl2 Instance = null;

	private static Color BallColor = Color.red;

	public RectTransform ballContent;
	public RectTransform boxContent;
	public RectTransform propContent;

	public List<Box2> boxes = new List<Box2> ();
	public List<Ball2> balls = new List<Ball2> ();
	/// <summary>
	/// Holds the balls resting at the launch point; a shot may start only when its count equals
	/// that of balls.
	/// </summary>
	public List<Ball2> readyBalls = new List<Ball2> ();
	public List<Prop> props = new List<Prop> ();

	public ShotPointer shotPointer;
	public Text ballNumText;
	/// <summary>
	/// Launch point in the same centered space as the mouse mapping; it moves to where the first
	/// real ball lands after each shot.
	/// </summary>
	private Vector2 shotPosition = Vector2.down * 385;
	private bool shotted = false;
	private bool shotting = false;

	public Image flashImage;

	public int ballThemeIndex = 0;

	private GameObject pointerCenter;
	private Vector2 onTouchPosition;
	private bool onTouch;

	private float shotTime;
	private Vector3 shotPower;
	private int delayAddCount = 0;
	private List<TempBall> tempBallList = new List<TempBall> ();


	public bool revived = false;
	public static int Score = 0;
	public static int Combo = 0;
	public static int Round = 0;
	public int passRow = 0;
	public int round = 0;
	public int score = 0;
	public int combo = 0;
	private const float SpacingX = 100;
	private const float SpacingY = 100;


	private void Awake()
	{
		Instance = this;

		RandomColorList ();
	}

	void Start()
	{
		// SelectTheme holds a single bit, so its base-2 log is the theme index: 8 gives 3. Index 9
		// picks at random among the ThemeList bits 0 to 8 that are set, leaving bit 1 out.
		ballThemeIndex = (int)Mathf.Log (GameData.SelectTheme, 2);
		if (ballThemeIndex == 9) {
			List<int> r = new List<int> ();
			for (int i = 0; i < 9; i++) {
				if (i != 1) {
					if ((GameData.ThemeList & (1 << i)) > 0) {
						r.Add (i);
					}
				}
			}
			ballThemeIndex = r[Random.Range (0, r.Count)];
		}

		Box2.GetDefaultGradeColor ();

		AddLineBox ();

		AddBall (shotPosition);
	}

	private bool pointerRange
	{
		get
		{
			// Maps mouse height into a 1280-unit space centered on zero, so the top edge is 640;
			// presses above 530 fall outside the aiming area.
			return (Input.mousePosition.y / Screen.height - 0.5f) * 1280 < 530;
		}
	}
	void Update()
	{
		if (MyCanvas.Main.CurrentView is GameView2)
		{
			if (Input.GetMouseButtonDown (0)
				&& pointerRange
				&& !shotting)
			{
				onTouch = true;

				if (readyBalls.Count > 0)
				{
					shotPosition = readyBalls[0].transform.localPosition;
				}

				// Anchors the drag origin 5 units past the press, on the line from the launch
				// point, so an unmoved press already aims from the launch point toward the touch
				// at near-minimum power.
				Vector2 now = new Vector2 ((Input.mousePosition.x / Screen.width - 0.5f) * 720, (Input.mousePosition.y / Screen.height - 0.5f) * 1280);
				Vector3 d = now - shotPosition;
				onTouchPosition = now + (Vector2)d.normalized * 5;
				
				if (!pointerCenter)
				{
					pointerCenter = PrefabManager.New ("PointerCenter");
				}

				pointerCenter.transform.SetParent (transform, false);
				pointerCenter.transform.localPosition = onTouchPosition;
				pointerCenter.transform.position += Vector3.back;


				CheckPointerGO ();

			}else if (Input.GetMouseButtonUp (0))
			{
				// Fires only when no shot is running, every ball has returned and the release
				// still gives a valid aim; CheckPointerGO also refreshes shotPower for the launch.
				if (!shotting
					&& readyBalls.Count == balls.Count
					&& pointerRange
				    && onTouch
					&& CheckPointerGO ())
				{
					StartCoroutine (doShot (shotPower));
				}

				Destroy (pointerCenter);

				onTouch = false;
			}

			if (!shotting)
			{
				ShowBallNum ();
			}
		}
	}

	void FixedUpdate()
	{
		if (MyCanvas.Main.CurrentView is GameView2)
		{
			if (shotting)
			{
				shotTime += Time.fixedDeltaTime;
				// After 13 seconds of fixed steps in one shot the flash image turns fully opaque,
				// which is the condition FlashSpeed checks.
				if (shotTime > 13)
				{
					flashImage.color = Color.white;
				}
			}

			if (onTouch
				&& Input.GetMouseButton (0)
				&& pointerRange
				&& !shotting)
			{
				if (shotting)
				{
					return;
				}

				CheckPointerGO ();
			} else
			{
				shotPointer.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// The aim vector runs from the current pointer back to the drag origin, so dragging down aims
	/// up. It must lie within 85 degrees of straight up. Its speed is 5 plus length/80, with the
	/// added part capped at 3, so a 160-unit drag gives 5 + 2 = 7. Any other aim, or a pointer
	/// above 530, hides the pointer and count and returns false.
	/// </summary>
	private bool CheckPointerGO()
	{
		Vector2 now = new Vector2 ((Input.mousePosition.x / Screen.width - 0.5f) * 720, (Input.mousePosition.y / Screen.height - 0.5f) * 1280);

		if (now.y > 530)
		{
			return false;
		}

		Vector3 d = onTouchPosition - now;
		if (Vector3.Angle (Vector3.up, d) < 85)
		{
			shotPower = d.normalized * (Mathf.Clamp (d.magnitude / 80, 0, 3) + 5);

			shotPointer.gameObject.SetActive (true);
			shotPointer.transform.localPosition = shotPosition;
			shotPointer.transform.localRotation = Quaternion.Euler (0, 0, Mathf.Atan2 (d.y, d.x) * Mathf.Rad2Deg - 90);

			// Speed lies between 5 and 8, so this passes 0 to 1; the 7 from a 160-unit drag gives
			// 0.67.
			shotPointer.Set ((shotPower.magnitude - 5) / 3);

			ShowBallNum ();
			return true;
		} else
		{
			shotPointer.gameObject.SetActive (false);
			ballNumText.gameObject.SetActive (false);
			return false;
		}
	}

	private void ShowBallNum()
	{
		ballNumText.gameObject.SetActive (true);
		ballNumText.transform.localPosition = shotPosition + Vector2.up * 50;
		ballNumText.text = "x" + readyBalls.Count;
	}

	private IEnumerator doShot(Vector3 dir)
	{	
		NewPlayControl.OnOneShotStart ();

		shotted = true;
		shotting = true;
		int count = balls.Count;

		// Iterates a copy because balls can grow while the coroutine waits, and changing a List
		// during foreach throws. Balls leave 0.1 seconds apart, each removed from readyBalls as it
		// goes.
		foreach (var item in balls.ToArray ())
		{
			item.hitWallCount = 0;
			item.rb2D.velocity = dir;
			readyBalls.Remove (item);
			ballNumText.text = "x" + (--count);

			yield return new WaitForSeconds (0.1f);
		}

		ballNumText.gameObject.SetActive (false);
		flashImage.gameObject.SetActive (true);
	}

	/// <summary>
	/// Quintuples the time scale only once the flash image is fully opaque; OnBallBottomTrigger
	/// resets it to 1 when all balls are back.
	/// </summary>
	public void FlashSpeed()
	{
		if (flashImage.color.a >= 1)
		{
			Time.timeScale = 5;
		}
	}

	public void OnBallBottomTrigger()
	{
		// A ball already in readyBalls is ignored, so repeated contacts count it once.
		Ball2 ball = ColliderMessage.TriggerCollision2D.gameObject.GetComponent<Ball2> ();
		if (ball != null
			&& !readyBalls.Contains (ball))
		{
			// A ball marked by PopUp bounces back up once, reflecting its last velocity off the
			// floor, and its green tint is cleared.
			if (ball.popUp)
			{
				ball.popUp = false;
				ball.ballImage.color = Color.white;
				ball.rb2D.velocity = Vector2.Reflect (ball.lastVelocity, Vector2.up);
			} else
			{
				if (ball.isFaker)
				{
					balls.Remove (ball);
					ball.FadeOut ();
				} else
				{
					// The first real ball to land after a launch fixes the next launch point;
					// later ones slide to it over 0.3 seconds.
					if (shotted)
					{
						shotPosition = ball.transform.localPosition;
						shotted = false;
					} else
					{
						ball.transform.DOLocalMove (shotPosition, 0.3f);
					}
					ball.rb2D.velocity = Vector2.zero;
					readyBalls.Add (ball);
				}

				// Fakers leave balls here, so the counts can also match when the last ball down is
				// a faker.
				if (readyBalls.Count == balls.Count)
				{
					StartCoroutine (delayAddBall ());
					Time.timeScale = 1;
				}
			}
		}

		TempBall tBall = ColliderMessage.TriggerCollision2D.gameObject.GetComponent<TempBall> ();
		if(tBall != null
			&& !tempBallList.Contains(tBall))
		{
			tBall.rb2D.velocity = Vector2.zero;
			tempBallList.Add (tBall);
		}
	}

	/// <summary>
	/// Each Ball prop adds one to delayAddCount and spawns a TempBall at pos shifted by
	/// boxContent's local position; delayAddBall waits until that many TempBalls have stopped at
	/// the bottom.
	/// </summary>
	public void OnPropTrigger(Prop.PropType pt, Vector3 pos)
	{
		switch (pt)
		{
		case Prop.PropType.Ball:
			delayAddCount++;
			AddTempBall (boxContent.localPosition + pos);
			break;
		case Prop.PropType.Coin:
			GameData.Coin++;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Polls once per frame until every pending TempBall has landed, then moves them to the launch
	/// point, swaps each for a real ball and shows +n; with nothing pending the loop is skipped.
	/// The shot ends only after this, so aiming stays blocked meanwhile.
	/// </summary>
	private IEnumerator delayAddBall()
	{
		while (delayAddCount > 0)
		{
			yield return 1;

			if (delayAddCount == tempBallList.Count)
			{
				foreach (var item in tempBallList)
				{
					item.transform.DOLocalMove (shotPosition, 0.2f);
				}

				yield return new WaitForSeconds (0.2f);

				foreach (var item in tempBallList)
				{
					AddBall (shotPosition);
					Destroy (item.gameObject);
				}

				PrefabManager.New ("AddBallTag").GetComponent<AddBallTag> ().Set
					(transform, shotPosition + Vector2.up * 50, "+" + delayAddCount);

				tempBallList.Clear ();

				delayAddCount = 0;
			}
		}

		shotting = false;
		shotTime = 0;
		flashImage.color = Color.clear;
		flashImage.gameObject.SetActive (false);

		NewPlayControl.OnOneShotEnd ();

		// Keeps the best chain of the game in the static Combo and restarts the per-shot count.
		if (combo > Combo)
		{
			Combo = combo;
		}
		combo = 0;

		// Game over once the first box in boxes sits 6 or more rows below the newest row.
		if (BoxHeightDelta < 6)
		{
			AddLineBox ();
		} else
		{
			Debug.Log ("game over!");
			enabled = false;

			Score = score;

			// When revived is set or the Vungle check returns false, DoOver clears the board;
			// otherwise the settlement view opens directly.
			if (revived || !Vungle.isAdvertAvailable ())
			{
				Debug.Log ("if (revived || !Vungle.isAdvertAvailable())");
				DoOver ();
			} else
			{
				Debug.Log ("first else");
				View<GameSettlementView2>.GetInstance ();
			}
		}
	}

	/// <summary>
	/// Sets revived so a later game over comes straight here, nudges the boxes down 50 units, then
	/// bombs every box and opens the settlement view half a second later.
	/// </summary>
	public void DoOver()
	{
		Debug.Log ("DoOver");
		
		enabled = false;
		revived = true;
		boxContent.DOLocalMoveY (boxContent.localPosition.y - 50, 0.2f).OnComplete (() =>
			{
				foreach (var item in boxes)
				{
					item.Bomb ();
				}
				SoundManager.Play (SoundManager.SoundType.fall, 1);

				Timer.DelayToDo (() =>
					{
						View<GameSettlementView2>.GetInstance ();
					}, 0.5f);
			});
	}

	/// <summary>
	/// Resumes play; revived stays set, so the next game over takes the DoOver path.
	/// </summary>
	public void DoRevive()
	{
		enabled = true;
		revived = true;
	}

	/// <summary>
	/// Tiers come from hits per ball, using integer division. With 5 balls, going from 29 to 30
	/// hits moves the tier from 5 to 6 and shows GOOD. Each tier fires only on the hit that crosses
	/// it.
	/// </summary>
	public void AddCombo()
	{
		int prevTimes = combo / balls.Count;
		combo++;
		int times = combo / balls.Count;

		if (prevTimes < 6 && times >= 6)
		{
			SoundManager.Play (SoundManager.SoundType.good1, 1);
			EvaluateTag.Create ("GOOD!");
		}

		if (prevTimes < 9 && times >= 9)
		{
			SoundManager.Play (SoundManager.SoundType.good2, 1);
			EvaluateTag.Create ("GREAT!");
		}

		if (prevTimes < 12 && times >= 12)
		{
			SoundManager.Play (SoundManager.SoundType.good3, 1);
			EvaluateTag.Create ("EXCELLENT!");
		}

		if (prevTimes < 15 && times >= 15)
		{
			SoundManager.Play (SoundManager.SoundType.good4, 1);
			EvaluateTag.Create ("AMAZING!");
		}

		if (prevTimes < 18 && times >= 18)
		{
			SoundManager.Play (SoundManager.SoundType.good5, 1);
			EvaluateTag.Create ("UNBELIEVABLE!");
		}

		if (combo > 1)
		{
			ComboTag.Create (combo);
		}
	}

	public void AddTempBall(Vector3 pos)
	{
		TempBall ball = PrefabManager.New ("TempBall").GetComponent<TempBall> ();
		ball.transform.SetParent (ballContent, false);
		ball.transform.localPosition = pos;
	}


	public void AddBall(Vector3 pos)
	{
		Ball2 ball = Ball2.Create ();
		balls.Add (ball);
		readyBalls.Add (ball);
		ball.transform.SetParent (ballContent, false);
		ball.transform.localPosition = pos;
	}

	public void AddLineBox()
	{
		// Each call starts the next row; passRow also sets the base hit points of its boxes.
		passRow++;
		Round = passRow;

		List<int> pos = new List<int> { 0, 1, 2, 3, 4, 5, 6 };
		// Shuffles the seven columns, then hands them out from the front, so no two items in a row
		// share a column.
		for (int i = 0; i < pos.Count; i++)
		{
			int rndIndex = Random.Range (0, pos.Count);
			int temp = pos [i];
			pos [i] = pos [rndIndex];
			pos [rndIndex] = temp;
		}

		// Two rows in three get a coin, one in three a special prop.
		int coinNum = Random.Range (0, 3) > 0 ? 1 : 0;
		int propNum = Random.Range (0, 3) > 0 ? 0 : 1;

		// The upper bound is exclusive, so there are 1 to 4 boxes with neither extra and 1 to 2
		// with both. With the bonus-ball prop, at most five columns are used, so pos never runs
		// out.
		int boxNum = Random.Range (1, 5 - coinNum - propNum);

		int rareBoxNum = 0; //2
		int rare2BoxNum = 0; //3
		// Each box rolls separately: under 30 gets double hit points, 30 to 39 triple, the rest
		// passRow; the rarer boxes take the first columns.
		for (int i = 0; i < boxNum; i++)
		{
			int rndVal = Random.Range (0, 100);
			if (rndVal < 30)
			{
				rareBoxNum++;
			} else if (rndVal < 40)
			{
				rare2BoxNum++;
			}
		}
		boxNum -= rareBoxNum + rare2BoxNum;

		for (int i = 0; i < rare2BoxNum; i++)
		{
			AddBox (pos [0], passRow * 3, true);
			pos.RemoveAt (0);
		}

		for (int i = 0; i < rareBoxNum; i++)
		{
			AddBox (pos [0], passRow * 2, true);
			pos.RemoveAt (0);
		}

		for (int i = 0; i < boxNum; i++)
		{
			AddBox (pos [0], passRow);
			pos.RemoveAt (0);
		}

		for (int i = 0; i < coinNum; i++)
		{
			AddProp (pos [0], Prop.PropType.Coin);
			pos.RemoveAt (0);
		}

		for (int i = 0; i < propNum; i++)
		{
			// Picks one of the five prop types counting up from ClearRow in the enum.
			AddProp (pos [0], Prop.PropType.ClearRow + Random.Range(0, 5));
			pos.RemoveAt (0);
		}

		AddProp (pos [0], Prop.PropType.Ball);
		pos.RemoveAt (0);

		// New items sit at y = 100*(4+passRow) inside boxContent, which slides down 100 per row,
		// so a new row ends where the previous row stood before the move.
		boxContent.DOLocalMoveY (boxContent.localPosition.y - SpacingY, 0.5f);

		foreach (var item in boxes)
		{
			item.ColorDown ();
		}

		foreach (var item in props)
		{
			// Props more than 7 rows old, or already hit, fade out.
			if (passRow - item.Y > 7 || item.hitCount > 0)
			{
				item.FadeOut ();
			}
		}

		propContent.transform.SetAsLastSibling ();
	}

	public void AddProp(int pos, Prop.PropType pt)
	{
		Prop prop = Prop.Create (pt);
		prop.transform.SetParent (propContent, false);
		// Column 0 sits at x = +300 and column 6 at x = -300; row r sits at y = 100*(4+r).
		prop.transform.localPosition = Vector3.up * SpacingY * (4 + passRow) + Vector3.right * SpacingX * (3 - pos);
		prop.X = pos;
		prop.Y = passRow;
	}

	public Box2 AddBox(int pos, int hp, bool rare = false)
	{
		string prefabName = "Box2";

		// One box in five uses one of the Box3 prefabs numbered 1 to 4, since the upper bound is
		// exclusive; the rare sprite below is chosen per prefab.
		if (Random.Range (0, 10) < 2)
		{
			prefabName = "Box3-" + Random.Range (1, 5);
		}

		Box2 box = PrefabManager.New (prefabName).GetComponent<Box2> ();
		box.transform.SetParent (boxContent, false);
		box.transform.localPosition = Vector3.up * SpacingY * (4 + passRow) + Vector3.right * SpacingX * (3 - pos);
		box.X = pos;
		box.Y = passRow;
		box.SetHP (hp, passRow);

		if (rare)
		{
			Image image = box.gameObject.GetComponent<Image> ();
			switch (prefabName)
			{
			default:
				image.overrideSprite = SpriteManager.Load ("bbt/unit/BBT_Fangkuai2");
				break;
			case "Box3-1":
				image.overrideSprite = SpriteManager.Load ("bbt/unit/BBT_Sanjiao5");
				break;
			case "Box3-2":
				image.overrideSprite = SpriteManager.Load ("bbt/unit/BBT_Sanjiao6");
				break;
			case "Box3-3":
				image.overrideSprite = SpriteManager.Load ("bbt/unit/BBT_Sanjiao7");
				break;
			case "Box3-4":
				image.overrideSprite = SpriteManager.Load ("bbt/unit/BBT_Sanjiao8");
				break;
			}
		}
		return box;
	}

	/// <summary>
	/// Rows between the newest row and the first box in boxes; 0 with no boxes.
	/// </summary>
	public int BoxHeightDelta
	{
		get
		{
			if (boxes.Count > 0)
			{
				return passRow - boxes [0].Y;
			}
			return 0;
		}
	}

	/// <summary>
	/// Inverts the placement formula, rounding half away from zero: y = 450 gives 4.5 + 0.5 = 5,
	/// then row 1.
	/// </summary>
	public static int Pos2Row(Vector2 pos)
	{
		return (int)(pos.y / SpacingY + 
			(pos.y > 0 ? 0.5f : -0.5f)) - 4;
	}

	/// <summary>
	/// x = 300 gives 3.5, truncated to 3, so column 0; x = -300 gives column 6.
	/// </summary>
	public static int Pos2Col(Vector2 pos)
	{
		return 3 - (int)(pos.x / SpacingX + 
			(pos.x > 0 ? 0.5f : -0.5f));
	}

	public void ClearRow(int y)
	{
		foreach (var item in boxes)
		{
			if (item.Y == y)
			{
				item.DoDamage (1);
			}
		}
	}

	public void ClearCol(int x)
	{
		foreach (var item in boxes)
		{
			if (item.X == x)
			{
				item.DoDamage (1);
			}
		}
	}

	/// <summary>
	/// Sends the ball upward within 30 degrees either side of vertical, keeping its speed.
	/// </summary>
	public void Scatter(Ball2 ball)
	{
		ball.rb2D.velocity = Quaternion.Euler (0, 0, (Random.value - 0.5f) * 60) * Vector2.up * ball.rb2D.velocity.magnitude;
	}

	public void PopUp(Ball2 ball)
	{
		ball.ballImage.color = Color.green;
		ball.popUp = true;
	}

	/// <summary>
	/// Fakers are removed at the bottom rather than collected.
	/// </summary>
	public void Split(Ball2 ball, Prop prop)
	{
		Ball2 fake = Ball2.Create ();
		balls.Add (fake);
		fake.isFaker = true;
		fake.transform.SetParent (ballContent, false);
		fake.transform.position = prop.transform.position;
		fake.ballImage.color = Color.red;

		// Integer range: the fake leaves 0 to 29 degrees to either side of the source ball's
		// velocity.
		float value = Random.Range (0, 30) * (Random.Range (0, 2) * 2 - 1);
		fake.rb2D.velocity = Quaternion.Euler (0, 0, value) * ball.rb2D.velocity;
	}

	/// <summary>
	/// A ball with vertical speed under 0.6 gets a Scatter prop at the wall it is heading for, in
	/// its current row. This is skipped when that row is 8 or more below the grid origin or a prop
	/// already holds the cell.
	/// </summary>
	public void CheckAddScatter(Ball2 ball)
	{
		if (Mathf.Abs (ball.rb2D.velocity.y) < 0.6f)
		{
			int extraRow = Pos2Row(ball.transform.localPosition);
			int row = passRow + extraRow;
			// Moving right heads for column 0, which lies on the positive x side.
			int posX = ball.rb2D.velocity.x > 0 ? 0 : 6;

			bool canAdd = true;

			if (extraRow <= -8)
			{
				canAdd = false;
			}

			Prop p = props.Find (item => item.X == posX && item.Y == row);
			if (p)
			{
				canAdd = false;
			}

			if (canAdd)
			{
				Prop scatter = Prop.Create (Prop.PropType.Scatter);
				scatter.transform.SetParent (propContent, false);
				scatter.transform.localPosition = Vector3.up * SpacingY * (4 + row) + Vector3.right * SpacingX * (3 - posX);
				scatter.X = posX;
				scatter.Y = row;
			}
		}
	}

	/// <summary>
	/// Draws a random order of 0 to 3 by redrawing any repeat, then rebuilds GradeColorList from
	/// the first four grades in that order.
	/// </summary>
	public void RandomColorList()
	{
		int[] ids = new int[4];

		for (int i = 0; i < 4; i++)
		{
			int id = Random.Range (0, 4);
			int same = 0;
			for (int j = 0; j < i; j++)
			{
				if (ids [j] == id)
				{
					same++;
				}
			}

			if (same == 0)
			{
				ids [i] = id;
			} else
			{
				i--;
			}
		}

		Color[][] cl = new Color[4][];

		for (int i = 0; i < 4; i++)
		{
			cl [i] = Box2.GradeColorList [ids [i]];
		}

		Box2.GradeColorList = cl;
	}
}
