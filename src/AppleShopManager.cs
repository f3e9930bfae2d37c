using UnityEngine;

/// <summary>
/// Apple store counterpart of GoogleShopManager; every public method here currently returns without
/// doing anything.
/// </summary>
public class AppleShopManager : Singleton<AppleShopManager> {
	
	private bool _debug = true;
	
	private void Awake ()
	{
		OnEnableListener ();
	}
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}
	
	public void Initialize()
	{
	}
	
	public void RestorePurchase()
	{
	
	}
	
	public void PurchaseItem()
	{
	
	}
	
	#region PHASE_HELPERS

	private void OnEnableListener ()
	{
	}
	
	private void OnDisable ()
	{
	}

	#endregion
}
