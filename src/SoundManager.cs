/*
 * Plays the clip at sound/ plus the type's name once, such as sound/getItem, at the given volume.
 */
using UnityEngine;

public class SoundManager
{
	public enum SoundType
	{
		getItem,
		color_coins,
		fall,
		good1,
		good2,
		good3,
		good4,
		good5
	}

	public static void Play (SoundType type, float volume)
	{
		AudioSource.PlayClipAtPoint (Resources.Load<AudioClip> ("sound/" + type), Vector3.back, volume);
	}
}
