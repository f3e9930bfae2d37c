using UnityEngine;

public class CoinBar : MonoBehaviour {
	
	public UILabel coinLabel;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Refreshed every frame so coin changes made anywhere show at once.
		coinLabel.text = GameSetting.FormatCoin();
	}
}
