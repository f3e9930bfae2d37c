using UnityEngine;

/// <summary>
/// new scaling for NGUI type UI
/// use this only when screen-containee is Unit(NGUI)
/// add this to other ui nguicamera gameobject
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("IXRIVEX/RESOLUTION/ScalingForNGUI")]
public class ScalingForNGUI : MonoBehaviour {
	
	//camera for ngui
	public Camera nguiCamera = null;
	
	//started
	private bool mStarted = false;

	//transform
	private Transform mTrans;
	
	//if you set true, that means this component atcs only once on Awake()
	public bool runOnlyOnce = true;	
	// Use this for initialization
	void Start () {
		// mTrans is set here, and Unity runs Start before the first Update that uses it.
		mTrans = transform;
		mStarted = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(nguiCamera == null)	return;
				
		//get camera size value for NGUI
		float scale = nguiCamera.orthographicSize;
		Vector3 scaleVector = new Vector3(scale, scale, 0.0f);
		
		if (mTrans.localScale != scaleVector)
		{
			mTrans.localScale = scaleVector;		
		}
		
		// In play mode with runOnlyOnce the scale is applied once, and later camera size changes
		// are not followed.
		if (runOnlyOnce && Application.isPlaying) 
			enabled = false;
	}
}
