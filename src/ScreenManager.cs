using UnityEngine;

/// <summary>
/// Holds the design size the scenes are laid out for (CameraStretch's 640 x 960 work size, seen
/// through cameras of orthographic size 5) and tells CameraAnchor and CameraStretch when the
/// screen the 2D cameras draw to changes.
/// </summary>
public class ScreenManager : Singleton<ScreenManager>
{
	public static event System.Action onScreenResize;

	public int DefaultWidth = 640;
	public int DefaultHeight = 960;
	public float DefaultSize = 5f;

	private Rect screenRect;

	public void Update2DCameras(int x, int y, int width, int height)
	{
		if (screenRect.x == x && screenRect.y == y && screenRect.width == width && screenRect.height == height)
			return;

		screenRect = new Rect(x, y, width, height);
		if (onScreenResize != null)
			onScreenResize();
	}
}
