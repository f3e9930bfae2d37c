/*
 * Enables the object's AudioSource at full volume on Awake, unless the global sound-effect mute
 * setting is on.
 */
using UnityEngine;

public class EffectSoundController : MonoBehaviour {
	public EffectSoundController()
	{
	}

	// Use this for initialization
	void Awake ()
	{
		if(!GameSetting.isMuteSoundEffect)
		{
			AudioSource audio = gameObject.GetComponent<AudioSource>();
			if(audio != null)
			{
				audio.enabled = true;
				audio.volume = 1f;
			}
		}
	}
}
