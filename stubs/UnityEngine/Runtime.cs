// Stand-in for the engine's runtime services: Time, Input (fed by the host), Screen, Application,
// Debug (a line on standard output) and the script attributes.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();

		public static float time { get; private set; }

		public static float deltaTime { get; private set; }

		public static float timeScale = 1f;

		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

		internal static void Advance(float seconds)
		{
			deltaTime = seconds * timeScale;
			time += deltaTime;
		}
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		static readonly HashSet<string> keys = new HashSet<string>();
		static readonly HashSet<string> keysDown = new HashSet<string>();
		static readonly bool[] down = new bool[3];
		static readonly bool[] up = new bool[3];

		public static Vector3 mousePosition { get; private set; }

		public static bool GetMouseButtonDown(int button) { return down[button]; }

		public static bool GetMouseButtonUp(int button) { return up[button]; }

		public static bool GetKey(KeyCode key) { return GetKey(key.ToString()); }

		public static bool GetKey(string name) { return keys.Contains(name.ToLowerInvariant()); }

		public static bool GetKeyDown(string name) { return keysDown.Contains(name.ToLowerInvariant()); }

		#region Host hooks

		/// <summary>Moves the pointer to a screen position, in pixels from the bottom left.</summary>
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }

		/// <summary>Presses (or releases) a mouse button for the next frame.</summary>
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed) down[button] = true;
			else up[button] = true;
		}

		/// <summary>Holds a key (such as "escape") down, or lets it go.</summary>
		public static void SetKey(string name, bool held)
		{
			if (!held) keys.Remove(name.ToLowerInvariant());
			else if (keys.Add(name.ToLowerInvariant())) keysDown.Add(name.ToLowerInvariant());
		}

		#endregion

		internal static void EndFrame()
		{
			Array.Clear(down, 0, down.Length);
			Array.Clear(up, 0, up.Length);
			keysDown.Clear();
		}
	}

	public enum ScreenOrientation { Unknown, Portrait }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		// A portrait phone screen, the shape the game is laid out for.
		public static int width = 640;
		public static int height = 960;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class Application
	{
		public static int targetFrameRate = -1;

		public static bool isPlaying { get { return true; } }

		public static string dataPath { get { return AppContext.BaseDirectory; } }

		/// <summary>Loads the scene at the end of this frame.</summary>
		public static void LoadLevel(string name) { Engine.RequestScene(name); }

		public static void Quit()
		{
			PlayerPrefs.Save();
			Engine.QuitRequested = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }

		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
