// Stand-in for the iTween tweening plug-in: MoveTo and ScaleTo run on the target over their time,
// as a component that removes itself when done.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private string kind;
	private bool isLocal;
	private string easeType;
	private float duration;
	private float elapsed;
	private Vector3 from;
	private Vector3 to;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i].ToString().ToLowerInvariant()] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }

	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }

	private static void Launch(GameObject target, Hashtable args, string kind)
	{
		// A new tween of a kind replaces the one running on the target.
		foreach (Component c in target.GetComponents<iTween>())
			if (((iTween)c).kind == kind) Destroy(c);

		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		// Keys iTween acts on besides these, such as delay and oncomplete, are ignored here.
		tween.easeType = args.ContainsKey("easetype") ? args["easetype"].ToString() : "easeOutExpo";
		tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.from = tween.Current();
		Vector3 end = tween.from;
		string key = kind == "move" ? "position" : "scale";
		if (args.ContainsKey(key)) end = (Vector3)args[key];
		if (args.ContainsKey("x")) end.x = Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) end.y = Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) end.z = Convert.ToSingle(args["z"]);
		tween.to = end;
	}

	private Vector3 Current()
	{
		if (kind == "scale") return transform.localScale;
		return isLocal ? transform.localPosition : transform.position;
	}

	private void Apply(Vector3 value)
	{
		if (kind == "scale") transform.localScale = value;
		else if (isLocal) transform.localPosition = value;
		else transform.position = value;
	}

	private float Ease(float t)
	{
		// Only linear and easeOutQuart are told apart; any other ease type runs as easeOutExpo.
		if (easeType == "linear") return t;
		if (easeType == "easeOutQuart") return 1f - Mathf.Pow(1f - t, 4);
		return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = duration <= 0 ? 1f : Mathf.Clamp(elapsed / duration, 0f, 1f);
		float e = Ease(t);
		Apply(from + (to - from) * e);
		if (t >= 1f) Destroy(this);
	}
}
