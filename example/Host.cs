using System;
using System.Globalization;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;

/// <summary>
/// The engine's player: runs frames and turns the user's input into the engine's. One command a
/// line: click NAME, press X Y, drag X Y, release X Y, tap X Y (world coordinates), key NAME, wait SECONDS,
/// show [NAME], quit.
/// </summary>
public class Host
{
	readonly bool realTime;

	/// <param name="realTime">Frames take their real time, as on a device; tests step them at once.</param>
	public Host(bool realTime)
	{
		this.realTime = realTime;
	}

	static float FrameTime
	{
		get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); }
	}

	public void Frame()
	{
		float seconds = FrameTime;
		Engine.Step(seconds);
		if (realTime) Thread.Sleep((int)(seconds * 1000));
	}

	public void Wait(float seconds)
	{
		for (float waited = 0; waited < seconds && !Engine.QuitRequested; waited += FrameTime) Frame();
	}

	public void Execute(string line)
	{
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return;
		Console.WriteLine("> " + string.Join(" ", words));
		try
		{
			switch (words[0])
			{
			case "click": Click(words[1]); break;
			case "press": Touch(Number(words[1]), Number(words[2]), true); break;
			case "drag": Touch(Number(words[1]), Number(words[2]), null); break;
			case "release": Touch(Number(words[1]), Number(words[2]), false); break;
			case "tap": Tap(Number(words[1]), Number(words[2])); break;
			case "key": Key(words[1]); break;
			case "wait": Wait(Number(words[1])); break;
			case "show": Console.Write(words.Length > 1 ? Show(string.Join(" ", words, 1, words.Length - 1)) : Show()); break;
			case "quit": Application.Quit(); break;
			default: Console.WriteLine("Unknown command: " + words[0]); break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
		{
			Console.WriteLine("Bad command: " + line);
		}
	}

	static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	/// <summary>The active object of that name, searched from the top of the scene.</summary>
	public static GameObject Find(string name)
	{
		foreach (GameObject root in Engine.SceneObjects())
		{
			GameObject found = Find(root, name);
			if (found != null) return found;
		}
		return null;
	}

	static GameObject Find(GameObject go, string name)
	{
		if (!go.activeInHierarchy) return null;
		if (go.name == name) return go;
		foreach (Transform child in go.transform)
		{
			GameObject found = Find(child.gameObject, name);
			if (found != null) return found;
		}
		return null;
	}

	/// <summary>
	/// An NGUI toggle flips and a button runs its click list; anything else with a collider is
	/// pressed and released at its centre. One frame follows, in which the screen takes it in.
	/// </summary>
	public void Click(string name)
	{
		GameObject go = Find(name);
		UIToggle toggle = go == null ? null : go.GetComponent<UIToggle>();
		UIButton button = go == null ? null : go.GetComponent<UIButton>();
		BoxCollider2D box = go == null ? null : go.GetComponent<BoxCollider2D>();
		if (toggle != null) toggle.value = !toggle.value;
		else if (button != null && button.isEnabled) EventDelegate.Execute(button.onClick);
		else if (box != null)
		{
			Vector3 centre = box.transform.TransformPoint(box.offset);
			Tap(centre.x, centre.y);
		}
		else
		{
			Console.WriteLine("Nothing to click named " + name);
			return;
		}
		Frame();
	}

	/// <summary>Moves the pointer to a world point; presses, releases (or neither, a drag) there.</summary>
	public void Touch(float x, float y, bool? press)
	{
		// The camera's own screen-to-world mapping, turned round: every scene has a main camera.
		Vector3 corner = Camera.main.ScreenToWorldPoint(Vector3.zero);
		float unitsPerPixel = Camera.main.ScreenToWorldPoint(new Vector3(1, 0, 0)).x - corner.x;
		Input.SetMousePosition(new Vector3((x - corner.x) / unitsPerPixel, (y - corner.y) / unitsPerPixel, 0));
		if (press.HasValue) Input.SetMouseButton(0, press.Value);
		Frame();
	}

	/// <summary>A press and a release at a world point, a frame each.</summary>
	public void Tap(float x, float y)
	{
		Touch(x, y, true);
		Touch(x, y, false);
	}

	/// <summary>Holds a key for one frame.</summary>
	public void Key(string name)
	{
		Input.SetKey(name, true);
		Frame();
		Input.SetKey(name, false);
	}

	/// <summary>What the screen would show: the scene and its active objects, with their texts.</summary>
	public static string Show()
	{
		var text = new StringBuilder("scene " + Engine.SceneName + "\n");
		foreach (GameObject root in Engine.SceneObjects()) Show(root, 1, text);
		return text.ToString();
	}

	/// <summary>The named active object and what it holds.</summary>
	public static string Show(string name)
	{
		var text = new StringBuilder();
		GameObject go = Find(name);
		if (go == null) return "Nothing shown named " + name + "\n";
		Show(go, 0, text);
		return text.ToString();
	}

	static void Show(GameObject go, int depth, StringBuilder text)
	{
		if (!go.activeInHierarchy) return;
		Vector3 at = go.transform.position;
		text.Append(new string(' ', depth * 2)).Append(go.name).Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##})", at.x, at.y));
		UILabel label = go.GetComponent<UILabel>();
		TextMeshPro mesh = go.GetComponent<TextMeshPro>();
		UIToggle toggle = go.GetComponent<UIToggle>();
		if (label != null) text.Append(" \"").Append(label.text).Append('"');
		if (mesh != null) text.Append(" \"").Append(mesh.text).Append('"');
		if (toggle != null) text.Append(toggle.value ? " [on]" : " [off]");
		text.Append('\n');
		foreach (Transform child in go.transform) Show(child.gameObject, depth + 1, text);
	}
}
