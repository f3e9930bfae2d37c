using UnityEngine;

public class AutoFix : MonoBehaviour {

	// Use this for initialization
	void Start () {
		float width = Screen.width;
		float height = Screen.height;
		// Stretches x by the screen aspect over 2:3; e.g. 1080x1920 gives 1080 / 1280 = 0.84.
		width = width / (0.6666667f * height);
		transform.localScale = new Vector3(width, 1, 1);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
