/*
 * Passes each of the game's log messages to Unity's console at its own level, and prefixes
 * Facebook messages with "[FB] ".
 */
using UnityEngine;

/// <summary>
/// The game's log, over Debug.Log.
/// </summary>
public static class Util
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}

	public static void Log_FB(object message)
	{
		Debug.Log("[FB] " + message);
	}
}
