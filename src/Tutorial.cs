using UnityEngine;
using System.Collections;

/// <summary>
/// A level's tutorial panel (the optional prefab Tutorial/Tutorial{level}). It stays up until the
/// player taps, then goes and hands the level over to play.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public void LoadTutorial()
	{
		StartCoroutine(ShowRoutine());
	}

	IEnumerator ShowRoutine()
	{
		while (!Input.GetMouseButtonUp(0))
		{
			yield return null;
		}
		Destroy(gameObject);
		GamePlayManager.Instance.FinishTutorial();
	}
}
