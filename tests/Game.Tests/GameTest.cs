using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game keeps its state in statics, as the engine's scripts do, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts with an empty engine, no one signed in and PlayerPrefs in a folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string prefsFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable(PlayerPrefs.FolderVariable, prefsFolder);
		Engine.Reset();
		FB.Reset();
	}

	protected static GameManager Game
	{
		get { return Singleton<GameManager>.Instance; }
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(prefsFolder)) Directory.Delete(prefsFolder, true);
	}
}
