using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// Starts the game as the engine would: loads the first scene and runs frames in real time,
/// taking the user's input, one command a line, from standard input (see Host).
/// </summary>
static class Program
{
	static void Main()
	{
		Scenes.Register();
		var host = new Host(true);
		var lines = new BlockingCollection<string>();
		var reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		Engine.LoadScene("StartScene");
		while (!Engine.QuitRequested && !lines.IsCompleted)
		{
			host.Frame();
			string line;
			while (!Engine.QuitRequested && lines.TryTake(out line)) host.Execute(line);
		}
		PlayerPrefs.Save();
	}
}
