using UnityEngine;
using UnityEngine.UI;

public class Box2 : MonoBehaviour
{
	// Four sets of grade colours, weakest grade first. GameControl2.Awake shuffles the sets.
	public static Color[][] GradeColorList =
	{
		System.Array.ConvertAll (new[] { "#9BE7FF", "#4FC3F7", "#1E88E5", "#283593" }, GameData.H2C),
		System.Array.ConvertAll (new[] { "#C5E1A5", "#8BC34A", "#43A047", "#1B5E20" }, GameData.H2C),
		System.Array.ConvertAll (new[] { "#FFE082", "#FFB300", "#FB8C00", "#E53935" }, GameData.H2C),
		System.Array.ConvertAll (new[] { "#F8BBD0", "#EC407A", "#AB47BC", "#6A1B9A" }, GameData.H2C)
	};

	private static Color[] GradeColor;

	public Text hpText;
	public int X;
	public int Y;
	private int hp;

	public static void GetDefaultGradeColor ()
	{
		GradeColor = GradeColorList [0];
	}

	void Awake ()
	{
		GameControl2.Instance.boxes.Add (this);
	}

	void OnDestroy ()
	{
		GameControl2.Instance.boxes.Remove (this);
	}

	public void SetHP (int hp, int passRow)
	{
		this.hp = hp;
		hpText.text = hp.ToString ();
		SetGradeColor (passRow);
	}

	public void ColorDown ()
	{
		SetGradeColor (GameControl2.Instance.passRow);
	}

	// The grade is the HP over the round: 0 to 3, as a box never gets more than triple the round.
	private void SetGradeColor (int round)
	{
		GetComponent<Image> ().color = GradeColor [hp / round];
	}

	public void DoDamage (int n)
	{
		hp -= n;
		hpText.text = hp.ToString ();
		GameControl2.Instance.score += n;
		HPTag.Create (Color.white, "-" + n).SetLocalPosition (transform.parent, transform.localPosition);
		if (hp <= 0)
		{
			Bomb ();
		}
	}

	public void Bomb ()
	{
		Destroy (gameObject);
	}
}
