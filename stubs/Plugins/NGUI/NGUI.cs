// Stand-in for the NGUI user-interface plug-in: the widgets the game's scripts use, with NGUI's
// click and change event lists that a scene wires to the scripts' handlers. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>A handler a scene wires to a widget: a public method of a script, by name.</summary>
[Serializable]
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public void Execute()
	{
		if (target == null) return;
		MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
		if (method != null) method.Invoke(target, null);
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
}

public class UILabel : MonoBehaviour
{
	public string text = string.Empty;
}

public class UISprite : MonoBehaviour { }

public class UITexture : MonoBehaviour
{
	public Texture mainTexture;
}

public class UIProgressBar : MonoBehaviour
{
	public float value;
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] bool buttonEnabled = true;

	// A disabled button takes no clicks: its collider is switched off too.
	public bool isEnabled
	{
		get { return buttonEnabled; }
		set
		{
			buttonEnabled = value;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
		}
	}
}

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool toggled;
	static bool notifying;

	// A change made by a change handler (such as flipping the toggle back) notifies no one again.
	public bool value
	{
		get { return toggled; }
		set
		{
			if (toggled == value) return;
			toggled = value;
			if (notifying) return;
			notifying = true;
			try { EventDelegate.Execute(onChange); }
			finally { notifying = false; }
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	// Places the scroll bars; nothing is drawn here, so there is nothing to place.
	public void UpdatePosition() { }
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine = 0;

	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		foreach (Transform child in transform) list.Add(child);
		return list;
	}

	public Transform GetChild(int index) { return GetChildList()[index]; }

	public void AddChild(Transform child)
	{
		child.parent = transform;
		Reposition();
	}

	// Lays the children out in rows of maxPerLine (one row when 0), cellWidth by cellHeight apart.
	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in GetChildList())
		{
			int column = maxPerLine > 0 ? i % maxPerLine : i;
			int row = maxPerLine > 0 ? i / maxPerLine : 0;
			child.localPosition = new Vector3(column * cellWidth, -row * cellHeight, child.localPosition.z);
			i++;
		}
	}
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
		}
		return go;
	}
}
