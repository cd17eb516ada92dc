/*
 * Exposes stored settings, records, coins and themes as static properties over PlayerPrefs keys,
 * so each read and write goes straight to preferences. It also holds hex and hue-wheel colour
 * helpers. A key with no stored value reads 0 unless a default is passed.
 */
using UnityEngine;
using System;
using System.Globalization;

public class GameData
{
	public static bool NoAds
	{
		get
		{
			// Any positive stored value reads as true; the setter writes 1 or 0.
			if (PlayerPrefs.GetInt ("NoAds") > 0)
			{
				return true;
			}
			return false;
		}
		set
		{
			if (value)
			{
				PlayerPrefs.SetInt ("NoAds", 1);
			} else
			{
				PlayerPrefs.SetInt ("NoAds", 0);
			}
		}
	}

	public static int VideoAvailable
	{
		get
		{
			// Reads 1 until another value is stored.
			return PlayerPrefs.GetInt ("VideoAvailable", 1);
		}
		set
		{
			PlayerPrefs.SetInt ("VideoAvailable", value);
		}
	}

	public static int RemainHour
	{
		get
		{
			return PlayerPrefs.GetInt ("RemainHour");
		}
		set
		{
			PlayerPrefs.SetInt ("RemainHour", value);
		}
	}

	public static int RemainMinute
	{
		get
		{
			return PlayerPrefs.GetInt ("RemainMinute");
		}
		set
		{
			PlayerPrefs.SetInt ("RemainMinute", value);
		}
	}

	public static string LastDate
	{
		get
		{
			return PlayerPrefs.GetString ("LastDate", "0");
		}
		set
		{
			PlayerPrefs.SetString ("LastDate", value);
		}
	}

	public static int GameCount
	{
		get {
			return PlayerPrefs.GetInt ("GameCount");
		}
		set
		{
			PlayerPrefs.SetInt ("GameCount", value);
		}
	}

	public static int MaxScore
	{
		get
		{
			return PlayerPrefs.GetInt ("MaxScore");
		}
		set
		{
			PlayerPrefs.SetInt ("MaxScore", value);
		}
	}

	public static int BBTMaxRound
	{
		get
		{
			return PlayerPrefs.GetInt ("BBTMaxRound");
		}
		set
		{
			PlayerPrefs.SetInt ("BBTMaxRound", value);
		}
	}

	public static int BBTMaxScore
	{
		get
		{
			return PlayerPrefs.GetInt ("BBTMaxScore");
		}
		set
		{
			PlayerPrefs.SetInt ("BBTMaxScore", value);
		}
	}

	public static int BBTMaxCombo
	{
		get
		{
			return PlayerPrefs.GetInt ("BBTMaxCombo");
		}
		set
		{
			PlayerPrefs.SetInt ("BBTMaxCombo", value);
		}
	}

	public static int Coin
	{
		get
		{
			return PlayerPrefs.GetInt ("Coin");
		}
		set
		{
			PlayerPrefs.SetInt ("Coin", value);
		}
	}

	/// <summary>
	/// Expects #RRGGBB: the first character is skipped and each pair is read as hex, so #FF8000
	/// gives (1, 0.50, 0) with alpha 1.
	/// </summary>
	public static Color H2C(string h)
	{
		return new Color( int.Parse( h.Substring( 1, 2 ), NumberStyles.HexNumber ) / 255.0f,//r
			int.Parse( h.Substring( 3, 2 ), NumberStyles.HexNumber ) / 255.0f,//g
			int.Parse( h.Substring( 5, 2 ), NumberStyles.HexNumber ) / 255.0f );//b
	}

	/// <summary>
	/// Inverse of H2C, dropping alpha; a component outside 0 to 1 makes Convert.ToByte throw.
	/// </summary>
	public static string C2H(Color c)
	{
		return string.Format( "#{0:X2}{1:X2}{2:X2}", Convert.ToByte(c.r * 255.0f), Convert.ToByte(c.g * 255.0f), Convert.ToByte(c.b * 255.0f) ); 
	}

	public static Color GradientColor(float evaluate)
	{
		return GradientColor (evaluate, 0, 1);
	}

	/// <summary>
	/// Treats evaluate as a position on a hue wheel. Only the fractional part counts, and a
	/// negative wraps, so -0.25 acts as 0.75. The six sixths run red, yellow, green, cyan, blue,
	/// magenta and back to red, with min and max bounding each channel. With 0 and 1, 0.25 becomes
	/// 1.5, in the second sixth, giving (0.5, 1, 0).
	/// </summary>
	public static Color GradientColor(float evaluate, float min, float max)
	{
		min = Mathf.Clamp01 (min);
		max = Mathf.Clamp (max, min, 1);
		evaluate -= (int)evaluate;
		if (evaluate < 0)
		{
			evaluate = 1 + evaluate;
		}
		evaluate = Mathf.Clamp01 (evaluate);
		evaluate *= 6;
		if (evaluate < 1)
		{
			return new Color (max, min + evaluate * (max - min), min);
		} else if (evaluate < 2)
		{
			return new Color (min + (2 - evaluate) * (max - min), max, min);
		} else if (evaluate < 3)
		{
			return new Color (min, max, min + (evaluate - 2) * (max - min));
		} else if (evaluate < 4)
		{
			return new Color (min, min + (4 - evaluate) * (max - min), max);
		} else if (evaluate < 5)
		{
			return new Color (min + (evaluate - 4) * (max - min), min, max);
		} else if (evaluate < 6)
		{
			return new Color (max, min, min + (6 - evaluate) * (max - min));
		}

		return Color.white;
	}

	public static int ThemeList
	{
		get
		{
			// Bit mask scanned by GameControl2.Start; the default 1 sets bit 0 only.
			return PlayerPrefs.GetInt ("ThemeList", 1);
		}
		set
		{
			PlayerPrefs.SetInt ("ThemeList", value);
		}
	}

	public static int SelectTheme
	{
		get
		{
			// Holds one bit; the default 1 gives theme index 0 in GameControl2.Start.
			return PlayerPrefs.GetInt ("SelectTheme", 1);
		}
		set
		{
			PlayerPrefs.SetInt ("SelectTheme", value);
		}
	}

	public static DateTime DailyRewardDate
	{
		get
		{
			// Written and parsed with the invariant culture, so a change of the device's language or
			// region reads back the same date.
			return Convert.ToDateTime(PlayerPrefs.GetString ("DailyRewardDate", "001/1/1 00:00:00"), CultureInfo.InvariantCulture);
		}
		set
		{
			PlayerPrefs.SetString ("DailyRewardDate", value.ToString (CultureInfo.InvariantCulture));
		}
	}
}
