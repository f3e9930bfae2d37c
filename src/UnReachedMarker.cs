using UnityEngine;

/// <summary>
/// Runs in edit mode too, so the marker follows its col/row cell. It stays put while no board
/// exists.
/// </summary>
[ExecuteInEditMode]
public class UnReachedMarker : MonoBehaviour {
	public int col;
	public int row;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		UpdateCell();
	}

	public void UpdateCell()
	{
		if(GamePlaySetting.gameBoard == null) return;

		transform.localPosition = FlowerObject.GetCellPosition(col, row);
	}
}
