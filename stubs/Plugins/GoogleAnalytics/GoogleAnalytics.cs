// Stand-in for the Google Analytics plug-in: keeps and logs the screens it is told of.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalytics
{
	public static GoogleAnalytics instance = new GoogleAnalytics();

	public readonly List<string> screens = new List<string>();

	public void LogScreen(string title)
	{
		screens.Add(title);
		Debug.Log("[Analytics] " + title);
	}
}
