/*
 * Refreshes the heart display every frame, asking GameManager to update the heart count first so
 * the label and state text show current values.
 */
using UnityEngine;

public class HeartBar : MonoBehaviour {

	public GameObject purchaseButton;
	public UILabel heartCount;
	public UILabel heartDescText;
	
	public GameObject inboxButton;
	public UILabel inboxCount;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Singleton<GameManager>.Instance.CheckHeartUpdate();
		if( Singleton<GameManager>.Instance.IsFullHeart() )
		{
			// The purchase button is hidden only while hearts are full.
			purchaseButton.SetActive( false );
		}
		else
		{
			purchaseButton.SetActive( true );
		}
		
		heartCount.text = GameSetting.heart.ToString();
		heartDescText.text = Singleton<GameManager>.Instance.GetCurrentHeartState();
		
		// The inbox button shows only when logged in to Facebook with at least one message, and
		// shows that message count.
		if( Singleton<FacebookManager>.Instance.IsLoggedIn() && Singleton<FacebookManager>.Instance.GetMailCount() > 0 )
		{
			inboxButton.gameObject.SetActive( true );
			inboxCount.text = Singleton<FacebookManager>.Instance.GetMailCount().ToString();
		}
		else
		{
			inboxButton.gameObject.SetActive( false );
		}
	}
}
