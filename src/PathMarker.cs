using UnityEngine;

[ ExecuteInEditMode ]
public class PathMarker : MonoBehaviour {

	public int			col							=	0;
	public int			row							=	0;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Runs in edit mode too, keeping the marker on its cell; skipped when no board exists.
		UpdateCell	(	);
	}

	public	void	UpdateCell	(	)
	{
		if( GamePlaySetting.gameBoard == null )
			return;

		transform.localPosition	=	FlowerObject.GetCellPosition ( col, row	);
	}
}
