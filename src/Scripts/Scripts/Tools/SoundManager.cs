/*
 * Plays one-shot sound effects through a single AudioSource, using clips registered by type. Init
 * must run before LoadSound because Init creates the dictionary. Each type can be loaded only
 * once, since Dictionary.Add throws on a duplicate key.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SoundData
{
	public AudioClip Clip;
	public SoundType Type;
}

public class SoundManager
{
	#region SoundList
	private static Dictionary<SoundType, AudioClip> _sounds;
	private static AudioSource _source;
	#endregion

	public static void Init(AudioSource source)
	{
		_source = source;
		_sounds = new Dictionary<SoundType, AudioClip>();
	}

	public static void LoadSound(SoundData data)
	{
		_sounds.Add(data.Type, data.Clip);
	}

	public static void PlaySound(SoundType type)
	{
		// Nothing plays when no source is set, sound is off in the options, or no clip is loaded
		// for the type.
		if (_source != null && UserDataHolder.Options.Sound && _sounds.ContainsKey(type))
		{
			_source.PlayOneShot(_sounds[type]);
		}
	}

	public static void PlayComboSound()
	{
		// Range's integer upper bound is exclusive, so rand is 0 to 3, one value per line sound.
		int rand = UnityEngine.Random.Range(0, 4);
		SoundType combotype;
		switch (rand)
		{
			case 0:
				combotype = SoundType.Line1;
				break;
			case 1:
				combotype = SoundType.Line2;
				break;
			case 2:
				combotype = SoundType.Line3;
				break;
			case 3:
				combotype = SoundType.Line4;
				break;
			default:
				combotype = SoundType.Line1;
				break;
		}
		PlaySound(combotype);
	}

	public static void Clear()
	{
		_source = null;
		if (_sounds != null) _sounds.Clear();
	}
}
