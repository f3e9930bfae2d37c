/*
 * Pages through a fixed list of help panels, one visible at a time, and closes after the last one.
 * Opening resets to the first panel and blocks level selection until the dialog is hidden.
 */
using UnityEngine;

public class HelpScript : MonoBehaviour {

	public GameObject[] HelpSteps;
	public GeneralButton nextButton;
	public GeneralButton closeButton;

	private bool isStartTouch = false;
	private int currentStep = 0;
	
	// Use this for initialization
	void Start () {
		nextButton.onButtonHandler = OnTouchNextButton;
		closeButton.onButtonHandler = OnCloseDialog;
	}
	
	// Update is called once per frame
	void Update () {
	}
	

	public void OnTouchNextButton()
	{
		NextStep();
	}
	public void NextStep()
	{
		// On the last panel the next button closes the dialog instead of advancing, so currentStep
		// never passes the final index.
		if( currentStep+1 >= HelpSteps.Length )
		{
			HideDialog();
		}
		else
		{
			HelpSteps[currentStep].gameObject.SetActive( false );
			HelpSteps[currentStep+1].gameObject.SetActive( true );
			currentStep++;
		}
	}
	
	/// <summary>
	/// HelpSteps must hold at least one panel, since the first is shown before the others are
	/// hidden.
	/// </summary>
	public void OpenHelpDialog()
	{
		this.gameObject.SetActive( true );
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		currentStep = 0;
		HelpSteps[currentStep].gameObject.SetActive( true);
		for( int i = 1; i < HelpSteps.Length ; i++ )
		{
			HelpSteps[ i ].gameObject.SetActive( false );
		}
	}
	
	public void OnCloseDialog()
	{
		HideDialog();
	}
	
	public void HideDialog()
	{
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
		this.gameObject.SetActive( false );
	}
}
