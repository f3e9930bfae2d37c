/*
 * Two enums give fixed integer indexes for sound effects and music tracks. The values are explicit
 * and contiguous, 0 to 6 and 0 to 11, so reordering the members does not change them.
 */
using UnityEngine;

public class SoundIndex  {
    
	public enum SoundIdx
	{
		click_soundeffect = 0,
		pickflower_soundeffect = 1,
		flowerget_soundeffect = 2,		
		game_win_effect = 3,
		game_over_effect = 4,		
		game_middle_success = 5,
		score_effect_sound = 6,
	}
	
	public enum MusicIdx
	{
		background_music = 0,
		playback_music1 = 1,
        playback_music2 = 2,
        playback_music3 = 3,
        playback_music4 = 4,
        playback_music5 = 5,		
		playback_time_warning = 6,
		playback_bonus_music1 = 7,
		playback_bonus_music2 = 8,
		playback_bonus_music3 = 9,
		playback_bonus_music4 = 10,
		playback_bonus_music5 = 11,
	}
}
