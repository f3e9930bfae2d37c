/*
 * Holds one user's name, profile image and score for a score listing.
 */
using UnityEngine;

public class ScoresData
{
	public string UserName;
	public Texture2D userProfileImage;
	public int Score;
}
