using UnityEngine;
using System.Collections;

public class LevelTipDialog : MonoBehaviour {

	public Animator DialogAnim = null;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public void ShowDialog()
	{
		gameObject.SetActive( true );
	}

	public void HideDialog()
	{
	}

	/// <summary>
	/// Plays the hide animation and waits one second for it before deactivating the dialog.
	/// </summary>
	IEnumerator HideDialogProcess()
	{
		DialogAnim.CrossFade ("LevelTipHide", 0.0f);

		yield return new WaitForSeconds (1.0f);

		gameObject.SetActive (false);

		yield return null;
	}
}
