using UnityEngine;
using System.Collections;

public class ScoreEffect : MonoBehaviour {

	public TMPro.TextMeshPro scoreText = null;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Removes the effect 0.9 seconds after it is shown.
	/// </summary>
	private IEnumerator ShowEffectRoutine()
	{
		yield return new WaitForSeconds (0.9f);

		Destroy (this.gameObject);
	}

	public void ShowEffect	(int score_value, Flower	flower	)
	{
		scoreText.text = "+" + score_value.ToString ();
		
		StartCoroutine (ShowEffectRoutine ());
	}
}
