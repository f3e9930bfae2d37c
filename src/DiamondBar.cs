using UnityEngine;

public class DiamondBar : MonoBehaviour {

	public UILabel diamondLabel;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Refreshed every frame so diamond changes made anywhere show at once.
		diamondLabel.text = GameSetting.diamond.ToString();
	}
}
