using UnityEngine;

public class BuyEffect : MonoBehaviour {

	// Use this for initialization
	public UILabel coinValue;
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Shows the coin amount given by the caller.
	/// </summary>
	public void UpdateCoinValue(int coin)
	{
		coinValue.text = coin.ToString();
	}
}
