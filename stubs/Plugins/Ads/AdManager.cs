// Stand-ins for the ad plug-ins (the game's AdManager over its ad networks, Admob and StartApp):
// no ad is shown here; each logs what it was asked, and no video ad is ever available.
using UnityEngine;

public class AdManager : Singleton<AdManager>
{
	public enum BannerPosition { TOP, BOTTOM }

	private void Record(string request)
	{
		Debug.Log("[Ads] " + request);
	}

	public void Init() { Record("Init"); }

	public void ShowBannerAds(BannerPosition position) { Record("ShowBannerAds " + position); }

	public void HideBannerAds() { Record("HideBannerAds"); }

	public void ShowFullScreenAds() { Record("ShowFullScreenAds"); }

	public bool IsGetAdColonyVideoAds()
	{
		Record("IsGetAdColonyVideoAds: none");
		return false;
	}

	public void PlayVideo() { Record("PlayVideo"); }
}

public class AdmobManager : Singleton<AdmobManager>
{
	public void ShowAdmobBanner()
	{
		Debug.Log("[Admob] ShowAdmobBanner");
	}

	public void HideAdmobBanner()
	{
		Debug.Log("[Admob] HideAdmobBanner");
	}
}

public class StartAppAdManager : Singleton<StartAppAdManager>
{
	// The exit ad's network would show its ad and then close the game: here the game closes.
	public void ExitGame()
	{
		Debug.Log("[StartApp] ExitGame");
		Application.Quit();
	}
}
