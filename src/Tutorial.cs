using UnityEngine;

/// <summary>
/// A level's tutorial panel (the optional prefab Tutorial/Tutorial{level}). Only its member is
/// here so far.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public void LoadTutorial()
	{
	}
}
