/*
 * Builds a named prefab in code, attaching its scripts, child objects and the references between
 * them, for View<T>.GetInstance and for the objects the game spawns; any name without a case of
 * its own becomes a box. Child adds a named child under a parent and returns the requested
 * component.
 */
using UnityEngine;
using UnityEngine.UI;

// There are no .prefab assets here: each prefab's objects are built in code, by name, with the
// components and references that its scripts look up or bind.
public class PrefabManager
{
	public static GameObject New (string name)
	{
		GameObject go = new GameObject (name);
		switch (name)
		{
		case "GameView2":
			go.AddComponent<GameView2> ();
			// Unity calls Awake inside AddComponent on an active object, so GameControl2's Awake
			// runs before any reference below is set.
			GameControl2 game = go.AddComponent<GameControl2> ();
			game.ballContent = Child<RectTransform> (go, "BallContent");
			game.boxContent = Child<RectTransform> (go, "BoxContent");
			// PropContent sits inside BoxContent, so props share the boxes' coordinates and move
			// whenever BoxContent moves.
			game.propContent = Child<RectTransform> (game.boxContent.gameObject, "PropContent");
			game.shotPointer = Child<ShotPointer> (go, "ShotPointer");
			game.ballNumText = Child<Text> (go, "BallNum");
			game.flashImage = Child<Image> (go, "Flash");
			game.flashImage.color = Color.clear;
			game.flashImage.gameObject.SetActive (false);
			// The walls sit at x -360, x 360 and y 640: the edges of a 720 by 1280 screen centred
			// on the view.
			Child<Transform> (go, "WallLeft").localPosition = Vector3.right * -360;
			Child<Transform> (go, "WallRight").localPosition = Vector3.right * 360;
			Child<Transform> (go, "WallTop").localPosition = Vector3.up * 640;
			ColliderMessage floor = Child<ColliderMessage> (go, "Floor");
			floor.transform.localPosition = Vector3.up * -410;
			// A ball entering the floor sends OnBallBottomTrigger to the scripts on the view
			// object, and the ball is left in ColliderMessage.TriggerCollision2D.
			floor.target = go;
			floor.message = "OnBallBottomTrigger";
			// NewPlayControl's Awake runs here and sets its visibility from GameData.GameCount at
			// the time of building.
			Child<NewPlayControl> (go, "NewPlayControl");
			break;
		case "GameSettlementView2":
			GameSettlementView2 settlement = go.AddComponent<GameSettlementView2> ();
			settlement.scoreText = Child<Text> (go, "Score");
			settlement.roundText = Child<Text> (go, "Round");
			settlement.comboText = Child<Text> (go, "Combo");
			settlement.reviveGO = Child<Transform> (go, "Revive").gameObject;
			break;
		case "ShopView":
			ShopView shop = go.AddComponent<ShopView> ();
			shop.coinText = Child<Text> (go, "Coin");
			shop.items = new ShopThemeItem[10];
			// There is one item for each ShopThemeType value from 0 to 9; items [i] holds type i,
			// and its child object is named after that type.
			for (int i = 0; i < 10; i++)
			{
				ShopThemeItem.ShopThemeType type = (ShopThemeItem.ShopThemeType)i;
				ShopThemeItem item = shop.items [i] = Child<ShopThemeItem> (go, type.ToString ());
				item.shopThemeType = type;
				item.iconImage = Child<Image> (item.gameObject, "Icon");
				item.iconImage.sprite = SpriteManager.Load ("bbt/ball/" + type);
				item.selectBGImage = Child<Image> (item.gameObject, "SelectBG");
				item.buyGO = Child<Transform> (item.gameObject, "Buy").gameObject;
				item.selectGO = Child<Transform> (item.gameObject, "Select").gameObject;
				item.selected = Child<Transform> (item.gameObject, "Selected").gameObject;
				// Random is never bought: it shows only its select button.
				item.buyGO.SetActive (type != ShopThemeItem.ShopThemeType.random);
			}
			break;
		case "Ball2":
			Ball2 ball = go.AddComponent<Ball2> ();
			ball.ballImage = go.AddComponent<Image> ();
			ball.rb2D = go.AddComponent<Rigidbody2D> ();
			go.AddComponent<Collider2D> ();
			break;
		case "TempBall":
			go.AddComponent<Image> ();
			// A TempBall has no Ball2, so props ignore it.
			go.AddComponent<TempBall> ().rb2D = go.AddComponent<Rigidbody2D> ();
			go.AddComponent<Collider2D> ();
			break;
		case "Prop":
			go.AddComponent<Image> ();
			go.AddComponent<Prop> ();
			break;
		case "PointerCenter":
			go.AddComponent<Image> ();
			break;
		case "HPTag":
			go.AddComponent<HPTag> ().numText = go.AddComponent<Text> ();
			break;
		case "AddBallTag":
			go.AddComponent<AddBallTag> ().numText = go.AddComponent<Text> ();
			break;
		case "EvaluateTag":
			go.AddComponent<EvaluateTag> ().numText = go.AddComponent<Text> ();
			break;
		case "ComboTag":
			go.AddComponent<ComboTag> ().numText = go.AddComponent<Text> ();
			break;
		default:
			// Box2 is a square, Box3-1 to Box3-4 are triangles.
			go.AddComponent<Image> ().sprite = SpriteManager.Load (name == "Box2" ? "bbt/unit/BBT_Fangkuai1" : "bbt/unit/BBT_Sanjiao" + name [5]);
			go.AddComponent<Box2> ().hpText = Child<Text> (go, "HP");
			break;
		}
		return go;
	}

	private static T Child<T> (GameObject parent, string name) where T : Component, new ()
	{
		GameObject go = new GameObject (name);
		go.transform.SetParent (parent.transform, false);
		// A component already on the object, such as the transform that every new object carries,
		// is returned instead of a second one being added.
		return go.GetComponent<T> () ?? go.AddComponent<T> ();
	}
}
