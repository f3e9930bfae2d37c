using UnityEngine;

/// <summary>
/// Update here only resolves a camera and, when run-once in play mode, disables the component.
/// </summary>
[AddComponentMenu("IXRIVEX/RESOLUTION/CameraStretch")]
[ExecuteInEditMode]
public class CameraStretch : MonoBehaviour {
	/// <summary>
	/// Stretch type.
	/// none : resize camera Rect by fixed pixel & not scale & not stretch
	/// only x stretch : resize camera Rect by fixed pixel & stretch only x
	/// only y stretch : resize camera Rect by fixed pixel & stretch only y
	/// xystretch : resize camera Rect by fixed pixel & stretch both x,y
	/// perfect stretch : usually use when viewport is ortho-queens-land like 640 * 960	
	/// </summary>
	public enum StretchType
	{
		none,
		only_xstretch,
		only_ystretch,
		xystretch,
		perfect_stretch
	}
	
	//target work-size
	public int workwidth = 640;
	public int workheight = 960;
	
	//if you set true, that means this component atcs only once on Awake()
	public bool runOnlyOnce = true;
	
	//camera stretch type
	public StretchType stretchType = StretchType.xystretch;
	
	//camera size for size checking
	public Vector2 size = new Vector2(1.0f, 1.0f);
	
	//camera
	public Camera camera = null;
	
	//The number of pixels to exclude from the margin stretch
	public int marginLeftPixel = 0;
	public int marginRightPixel = 0;
	public int marginTopPixel = 0;
	public int marginBottomPixel = 0;
	
	//The percentage(UInt) to exclude from the margin stretch
	public int marginLeftRatio = 0;
	public int marginRightRatio = 0;
	public int marginTopRatio = 0;
	public int marginBottomRatio = 0;
	
	//rect transform
	private Rect mRect = new Rect();
	
	//transform cache
	private Transform mTrans;
	//started
	private bool mStarted = false;

	/// <summary>
	/// Subscribes in Awake and unsubscribes in OnDestroy, so resize events stop with the object.
	/// </summary>
	void Awake ()
	{		
		mTrans = transform;			
		ScreenManager.onScreenResize += this.ScreenSizeChanged;		
	}

	void OnDestroy ()
	{
		ScreenManager.onScreenResize -= this.ScreenSizeChanged;
	}
	
	void ScreenSizeChanged ()
	{
		// Calls Update directly because a run-once instance is disabled after its first Update.
		if(mStarted && runOnlyOnce)	Update();		
	}

	void Start ()
	{
		mStarted = true;
	}
	
	void Update ()
	{
		// Does nothing until Start has set mStarted.
		if (!mStarted)	return;

		if(camera == null){
			camera = Camera.main;
		}

		if(camera == null)	return;
					
		// Outside play mode it keeps updating every frame.
		if (runOnlyOnce && Application.isPlaying) 
			enabled = false;
		
	}
}
