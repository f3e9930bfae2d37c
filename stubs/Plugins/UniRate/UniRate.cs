// Stand-in for the UniRate rate-this-app plug-in: counts and logs the events it is told of.
using UnityEngine;

public class UniRate
{
	private static readonly UniRate instance = new UniRate();

	public static UniRate Instance { get { return instance; } }

	public int eventCount;

	public void LogEvent(bool canPromptForRating)
	{
		eventCount++;
		Debug.Log("[UniRate] event " + eventCount + ", may prompt: " + canPromptForRating);
	}
}
