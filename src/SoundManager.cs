using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects and music by the indices of SoundIndex.SoundIdx and
/// SoundIndex.MusicIdx. It keeps the mute flags and the music that is playing; a muted sound or
/// music is not heard. No audio clips are shipped, so what would be heard is logged.
/// </summary>
public static class SoundManager
{
	public static bool isMuteMusic = false;
	public static bool isMuteSound = false;

	private static readonly List<int> playingMusic = new List<int>();

	public static void PlaySound(int index)
	{
		if (isMuteSound) return;
		Util.Log("[Sound] " + (SoundIndex.SoundIdx)index);
	}

	public static void PlayMusic(int index, bool loop)
	{
		// Music already playing goes on; it is not started again.
		if (playingMusic.Contains(index)) return;
		playingMusic.Add(index);
		if (!isMuteMusic)
			Util.Log("[Music] " + (SoundIndex.MusicIdx)index + (loop ? " (loop)" : string.Empty));
	}

	public static void StopMusic(int index)
	{
		playingMusic.Remove(index);
	}

	public static void StopAllMusic()
	{
		playingMusic.Clear();
	}

	public static void MuteMusic(bool mute)
	{
		isMuteMusic = mute;
	}

	public static void MuteSound(bool mute)
	{
		isMuteSound = mute;
	}
}
