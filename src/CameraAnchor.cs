using UnityEngine;

/// <summary>
/// camera anchor. it resize camera's rect by screen-margin.
/// wil be use for anchoring object in the camera view
/// add this script to any game object.
/// you can use CameraAnchor.AnchorSide for setting the most similar screen-margin with your object.
/// therefore anchored object's scale will be changed depend on screen-size.
/// </summary>
[AddComponentMenu("IXRIVEX/RESOLUTION/CameraAnchor")]
[ExecuteInEditMode]
public class CameraAnchor : MonoBehaviour {
	/// <summary>
	/// Anchor side.
	/// </summary>
	public enum AnchorSide
	{
		BottomLeft = 0,
		Left = 1,
		TopLeft = 2,
		Top = 3,
		TopRight = 4,
		Right = 5,
		BottomRight = 6,
		Bottom = 7,
		Center = 8,
	}

	/// <summary>
	/// stretchType
	/// </summary>
	public enum StretchType
	{		
		none = 0,
		stretch = 1,
		fix = 2
	}
	
	public delegate void RepaintAction();

	/// <summary>
	/// The get want reapint.
	/// add your ui depth setting function in this action
	/// </summary>
	public event RepaintAction WantRepaint;
	
	/// <summary>
	/// Gets or sets the anchor side.
	/// </summary>
	/// <value>The side.</value>	
	public AnchorSide side = AnchorSide.Center;
	
	/// <summary>
	/// if you set true, that means this component atcs only once on Awake()
	/// </summary>
	public bool runOnlyOnce = true;
	
	/// <summary>
	/// The relative offset.
	/// relative offset means that apply offset by restore ratio
	/// example: restore rate = 0.2, side = right, script value offset = {x = 100, y= 0}
	/// -> the camera will shithed to left-side by 0.2 of height -> move left 20 pixel
	/// </summary>
	public Vector2 relativeOffset = Vector2.zero;
	
	/// <summary>
	/// The pixel offset.
	/// pixel offset means absolutly move by your custom offset
	/// example: restore rate = 0.2, side = right, script value offset = {x = 100, y= 0}
	/// -> the camera will shithed to left-side by float x -> move left 100 pixel
	/// usually use this option for relative movement in diffrence resolution
	/// </summary>
	public Vector2 pixelOffset = Vector2.zero;

	// Camera
	public Camera camera = null;
	
	/// <summary>
	/// The type of stretch.
	/// none : no stretch.
	/// stretch stretch screen margin top and bottmm (not fix to 1:1 ratio so strectch buf camera resolution must be origianl)
	/// fix stretch screen margin top and bottom (not fix to 1:1 ratio so strectch buf camera resolution must be origianl, if it exeeds original size , you must resize camera scale)		
	/// </summary>
	public StretchType stretchType = StretchType.none;
	
	/// <summary>
	/// The top margin pixel.
	/// </summary>
	public float topMarginPixel = 0;
	
	/// <summary>
	/// The bottom margin pixel.
	/// </summary>
	public float bottomMarginPixel = 0;
	
	/// <summary>
	/// The height of the pixel.
	/// </summary>
	public int pixelHeight = 0;

	//_rect cache
	private Rect mRect = new Rect();	
	//transform cache
	private Transform mTrans;
	//started
	private bool mStarted = false;

	/// <summary>
	/// Subscribes in Awake and unsubscribes in OnDestroy, so resize events stop once the object is
	/// gone.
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
		// A run-once anchor disables itself after its first Update, so resize calls Update
		// directly to place it again.
		if(mStarted && runOnlyOnce)	Update();		
	}

	void Start ()
	{
		mStarted = true;
	}

	void Update ()
	{
		// Nothing runs before Start sets mStarted, even if a resize arrives first.
		if (!mStarted)	return;

		if(camera == null){
			camera = Camera.main;
		}

		if(camera == null)	return;

		UpdatePosition ();
		// Outside play mode it keeps updating every frame so the anchor follows edits.
		if (runOnlyOnce && Application.isPlaying) 
			enabled = false;
	}

	
	/// <summary>
	/// Updates the position.
	/// </summary>
	public void UpdatePosition ()
	{		
		// For example, 1080 / 1920 = 0.5625.
		float screenRatio = (float) Screen.width / (float) Screen.height;	
		float defaultWidth = ScreenManager.Instance.DefaultWidth;
		float defaultHeight = ScreenManager.Instance.DefaultHeight;

		//get screen-size
		mRect.yMin = -camera.orthographicSize;
		// View extents in world units. orthographicSize 5 at ratio 0.5625 gives x from -2.8125 to
		// 2.8125 and y from -5 to 5. The rect is centred on the origin, so cameraCenterX and
		// cameraCenterY are 0 and the camera's own position is not used.
		mRect.xMin = -camera.orthographicSize * screenRatio;
		mRect.yMax = -mRect.yMin;
		mRect.xMax = -mRect.xMin;

		//now check about camera center
		float cameraCenterX = (mRect.xMin + mRect.xMax) * 0.5f;
		float cameraCenterY = (mRect.yMin + mRect.yMax) * 0.5f;
		//get transform position
		Vector3 posTransform = new Vector3(cameraCenterX, cameraCenterY, mTrans.position.z);
		
		// Each axis picks an edge or the centre. For example, TopLeft gives (xMin, yMax).
		if (side != AnchorSide.Center)
		{
			//in all of right side, set x position to mRect.xMax
			if ( side == AnchorSide.Right || side == AnchorSide.TopRight || side == AnchorSide.BottomRight )
			{
				posTransform.x = mRect.xMax;
			}
			//other case, set x position to camera center
			else if (side == AnchorSide.Top || side == AnchorSide.Center || side == AnchorSide.Bottom)
			{
				posTransform.x = cameraCenterX;
			}
			//if it neighter one, it's on left side
			else
			{
				posTransform.x = mRect.xMin;
			}
			
			//in all of top, set y position = mRect.yMax
			if (side == AnchorSide.Top || side == AnchorSide.TopRight || side == AnchorSide.TopLeft)
			{
				posTransform.y = mRect.yMax;
			}
			//other case, set y position as camera center
			else if (side == AnchorSide.Left || side == AnchorSide.Center || side == AnchorSide.Right)
			{
				posTransform.y = cameraCenterY;
			}
			else
			{
				posTransform.y = mRect.yMin;
			}			
		}
		
		//offset is calculated by restore rate
		float restoreSizeW = mRect.width;
		float restoreSizeH = mRect.height;
		
		//calculate offset
		posTransform.x += pixelOffset.x * (restoreSizeW / Screen.width) + relativeOffset.x * restoreSizeW;
		posTransform.y += pixelOffset.y * (restoreSizeH / Screen.height) + relativeOffset.y * restoreSizeH;
		
		//set content
		if (mTrans.position != posTransform)
		{
			mTrans.position = posTransform;
		}
		//scaling 1:1
		mTrans.localScale = Vector3.one;

		if(stretchType != StretchType.none){
			// Margins and pixelHeight are design pixels converted to world units as pixels /
			// DefaultHeight * DefaultSize * 2. For example, 96 px at height 960 and size 5 gives
			// 1.0.
			float realTopMarginPixel = topMarginPixel / (float)ScreenManager.Instance.DefaultHeight * ScreenManager.Instance.DefaultSize * 2.0f;
			float realBottomMarginPixel = bottomMarginPixel / (float)ScreenManager.Instance.DefaultHeight * ScreenManager.Instance.DefaultSize * 2.0f;
			float realCameraViewHeightPixel = (float)pixelHeight / (float)ScreenManager.Instance.DefaultHeight * ScreenManager.Instance.DefaultSize * 2.0f;
			// This is the view height left between the top and bottom margins.
			float visibleCameraViewHeight = restoreSizeH - realTopMarginPixel - realBottomMarginPixel;
			
			if(stretchType == StretchType.fix){
				//if fix height exeeds camera height then scale camera
				if(visibleCameraViewHeight < realCameraViewHeightPixel){						
					mTrans.localScale = new Vector3(visibleCameraViewHeight / realCameraViewHeightPixel, visibleCameraViewHeight / realCameraViewHeightPixel, 1.0f);
				}
			}else if(stretchType == StretchType.stretch){
				// stretch scales y only, up or down, so the content fills the visible height
				// exactly.
				mTrans.localScale = new Vector3(1.0f, visibleCameraViewHeight / realCameraViewHeightPixel, 1.0f);
			}
		}
	}
}
