/*
 * Shows a level-complete banner for about four seconds, one second plus three, then hides it.
 * While it is up, play waits and level selection is blocked; both are released when the coroutine
 * ends.
 */
using UnityEngine;
using System.Collections;

public class LevelCompleteDialog : MonoBehaviour {

	public LevelCompleteDialog ()
	{
	}
		
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void ShowDialog()
	{
		GamePlaySetting.isWaitingPlay = true;
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		this.gameObject.SetActive( true );
		StartCoroutine( ShowDialogCoroutine() );
	}
	
	private IEnumerator ShowDialogCoroutine()
	{	
        yield return new WaitForSeconds(1f);

        this.gameObject.SetActive(true);
        
        yield return new WaitForSeconds(3);

        // Hiding and releasing the flags happen only if the coroutine runs to the end;
        // deactivating the object earlier stops it.
        this.gameObject.SetActive(false);

		GamePlaySetting.isWaitingPlay = false;
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
	}
}
