/*
 * Turns a sprite with a 2D collider into a button that is polled every frame. A left-mouse press
 * over its collider tints the back sprite and marks this button as selected. On release,
 * onButtonHandler fires only if this button took the press and the pointer is still over its
 * collider.
 */
using UnityEngine;
using System.Collections;

public class GeneralButton : MonoBehaviour {
	public delegate void OnButtonHandler();

	public OnButtonHandler 		onButtonHandler;
	public BoxCollider2D 		collider;
	public Camera 				camera;
	public Animator 			anim;
	public bool 				isEnableButton = false;
	public SpriteRenderer 		buttonBackSprite;
	public Color 				selectedColor = Color.blue;

	/// <summary>
	/// Shared by all buttons, so a release is handled only by the button that took the press.
	/// Releasing elsewhere resets the tint and the selection without calling the handler.
	/// </summary>
	private static GameObject 	selectedObject = null; 

	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		OnTouch();
	}

	public void OnTouch()
	{
		Vector3 TouchedPoint = Input.mousePosition;
		TouchedPoint.z = -10.0f;
		Ray ray = camera.ScreenPointToRay(TouchedPoint);
		RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, Vector2.zero);

		if(Input.GetMouseButtonDown(0)){
			if(hits == null)return;

			foreach (RaycastHit2D hit in hits)
			{
				if(hit.collider == this.collider) {
					buttonBackSprite.color = selectedColor;
					selectedObject = this.gameObject;
					
					StartCoroutine(ClickEffect());
					
					break;
				}
			}
		}else if(Input.GetMouseButtonUp(0)){
			if(selectedObject == this.gameObject){			
				buttonBackSprite.color = new Color(1.0f, 1.0f, 1.0f);

				if(hits == null)return;
				
				foreach (RaycastHit2D hit in hits)
				{
					if(hit.collider == this.collider) {						
						if(onButtonHandler != null){
							this.onButtonHandler();
						}

						break;
					}
				}	

				selectedObject = null;
			}
		}
	}

	private IEnumerator ClickEffect ()
	{
		yield return new WaitForSeconds (0.1f);
	}
}
