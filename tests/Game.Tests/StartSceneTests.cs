/*
 * Tests that drive the start scene through a Host, which loads it, clicks objects by name, presses
 * keys and waits, then check which objects exist and the static state in GameSetting,
 * SoundManager, Game and Engine. xUnit builds a fresh instance for each test, so the constructor
 * registers scenes and loads the start scene before every test body.
 */
using UnityEngine;
using Xunit;

/// <summary>The start screen as the example builds it, driven by the example's own input.</summary>
public class StartSceneTests : GameTest
{
	readonly Host host = new Host(false);

	public StartSceneTests()
	{
		Scenes.Register();
		Start();
	}

	void Start()
	{
		Engine.LoadScene("StartScene");
		// One frame runs after loading, so each test starts from a scene that has been through a
		// frame.
		host.Frame();
	}

	static bool Shown(string name)
	{
		return Host.Find(name) != null;
	}

	[Fact]
	public void PlayShowsTheLoadingScreenLoadsTheProfileThenLoadsTheMap()
	{
		// Zeroed first, so the 200 asserted below can only come from the profile loaded after
		// Play.
		GameSetting.coin = 0;
		host.Click("playButton");
		Assert.True(Shown("loginScreen"));
		host.Wait(8);
		Assert.Equal(200, GameSetting.coin);
		Assert.Equal("LevelSelectScene", Engine.SceneName);
		Assert.True(Shown("LevelElem_1"));
	}

	[Fact]
	public void MuteTogglesAreKeptAndShownAtTheNextStart()
	{
		host.Click("musicMuteButton");
		host.Click("soundMuteButton");
		Assert.True(SoundManager.isMuteMusic && SoundManager.isMuteSound);

		Engine.Reset();
		// The settings are cleared after the reset, so the checked toggles can only reflect mute
		// state that was kept.
		GameSetting.isMuteMusic = GameSetting.isMuteSoundEffect = false;
		Start();

		Assert.True(Host.Find("musicMuteButton").GetComponent<UIToggle>().value);
		Assert.True(Host.Find("soundMuteButton").GetComponent<UIToggle>().value);
		Assert.True(SoundManager.isMuteMusic && SoundManager.isMuteSound);
	}

	[Fact]
	public void HelpStepsThroughItsPagesAndCloses()
	{
		host.Click("helpButton");
		Assert.True(Shown("helpStep1"));
		host.Click("nextButton");
		Assert.False(Shown("helpStep1"));
		Assert.True(Shown("helpStep2"));
		host.Click("closeButton");
		Assert.False(Shown("helpDialog"));
		Assert.False(Game.isDisableLevelSelect);
	}

	[Fact]
	public void EscapeOpensTheQuitDialogWhichClosesOrEndsTheGame()
	{
		host.Key("escape");
		host.Click("closeQuitButton");
		Assert.False(Shown("quitDialog"));
		Assert.False(Engine.QuitRequested);

		host.Key("escape");
		host.Click("quitGameButton");
		Assert.True(Engine.QuitRequested);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void HandlersAreIgnoredWhileLockedOrLoading(bool loading)
	{
		// Coin starts at 0, so Play getting through would show as the 200 the first test expects
		// after eight waits.
		GameSetting.coin = 0;
		if (loading) Game.IsLoadingData = true;
		else Game.isDisableLevelSelect = true;

		host.Key("escape");
		host.Click("helpButton");
		host.Click("musicMuteButton");
		host.Click("playButton");
		host.Wait(8);

		Assert.False(Shown("quitDialog"));
		Assert.False(Shown("helpDialog"));
		Assert.False(GameSetting.isMuteMusic);
		// While loading, the toggle is flipped back too.
		Assert.NotEqual(loading, Host.Find("musicMuteButton").GetComponent<UIToggle>().value);
		Assert.Equal(0, GameSetting.coin);
	}
}
