// Stand-in for the Google Analytics plug-in: logs the screens it is told of.
using UnityEngine;

public class GoogleAnalytics
{
	public static GoogleAnalytics instance = new GoogleAnalytics();

	public void LogScreen(string title)
	{
		Debug.Log("[Analytics] " + title);
	}
}
