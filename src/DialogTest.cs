using UnityEngine;

public class DialogTest : MonoBehaviour {
	public Transform parent;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void ShowDialog()
	{
		PurchaseDialogShow();
	}
	
	private void PurchaseDialogShow()
	{
		// Resources.Load returns null when no asset exists at this path, and then no dialog is
		// shown.
		GameObject dialogPrefab = (GameObject)Resources.Load("Prefabs/GameEnv/Dialog/PurchaseDialog");
		if(dialogPrefab != null)
		{
			// The instance is parented under parent, so parent must be assigned.
			GameObject go = NGUITools.AddChild(parent.gameObject, dialogPrefab);
			go.SetActive(true);
		}
	}
}
