/*
 * Links a friend's FriendInfo to a score and marks the local player's own entry.
 */
using System;

public class LeaderboardEntry : IComparable
{
	public FriendInfo LinkedFriendInfo;
	public int Score;
	public bool isMe;
	
	// Sorts entries by descending score.
	public int CompareTo(object obj)
	{
		LeaderboardEntry other = (LeaderboardEntry)obj;
		return other.Score.CompareTo(Score);
	}
}
