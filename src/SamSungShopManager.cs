/*
 * Singleton store manager whose Initialize, PurchaseItem and listener methods all have empty
 * bodies, so calling them has no effect.
 */
using UnityEngine;

public class SamSungShopManager : Singleton<SamSungShopManager> {
	
	private bool _debug = false;
	
	public void Awake ()
	{
		OnEnableListener();
	}
	
	#region PHASE_OPERATION

	public void Initialize()
	{
	}
	
	public void PurchaseItem()
	{
	}
	
	#endregion
	
	#region PHASE_HELPERS

	private void OnEnableListener ()
	{
	}
	
	private void OnDisable ()
	{
	}

	#endregion
}
