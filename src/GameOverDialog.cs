/*
 * Shows the end-of-level dialog. ShowDialog disables level selection, shows a bottom banner ad,
 * and sets RESULT to Wait. It then rebuilds the target grid with one element for each goal the
 * level defines, and each element is told its goal value and whether it was met. The replay and
 * exit handlers set RESULT and hide the dialog, which restores level selection and hides the
 * banner. RESULT stays Wait until one of those handlers runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameOverDialog : MonoBehaviour {
	
	public enum DialogResultType
	{
		Wait,
		Replay,
		Exit
	}
	
	public Animator dialogAnim;
	
	public UILabel getScoresLabel;
	public UILabel goalScoresLabel;
	public UILabel levelText;
	
	public UIGrid targetGrid;
	
	/// <summary>
	/// Cached by ShowDialog; every Init method except InitGetEarnedScores reads this copy.
	/// </summary>
	private LevelData levelData;
	
	private int totalTargets;

	public DialogResultType RESULT;
	
	Dictionary<LevelTargetElement.LevelTargetType, LevelTargetElem1> levelTargetElements 
		= new Dictionary<LevelTargetElement.LevelTargetType, LevelTargetElem1>();	

	List<LevelTargetElement.LevelTargetType> tempList = new List<LevelTargetElement.LevelTargetType>();
	
    void Start () {
    }
   
    void Update () {
	}
	
	/// <summary>
	/// The object is activated before the coroutine starts, because Unity cannot start a coroutine
	/// on an inactive object.
	/// </summary>
	public void ShowDialog()
	{
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		
		levelData = LevelManager.Instance().levelData;
		
		RESULT = DialogResultType.Wait;
		
		levelText.text = "Level " + levelData.level;
		
		this.gameObject.SetActive(true);
		
		Singleton<AdManager>.Instance.ShowBannerAds(AdManager.BannerPosition.BOTTOM);
		
		StartCoroutine( ShowDialogRoutine() );
	}

	IEnumerator ShowDialogRoutine()
	{
		yield return StartCoroutine( ResetAllTargets() );
	}
	
	IEnumerator ResetAllTargets()
	{
		// Destroy takes effect at the end of the frame, so these children still count in
		// GetChildList until the first yield below.
		for(int i = targetGrid.GetChildList().Count-1; i >= 0; i--)
		{
			Destroy(targetGrid.GetChild(i).gameObject);	
		}
		targetGrid.Reposition();
		
		// Each Init call adds an element only when the level defines that goal, so the grid may
		// end up empty or hold several entries.
		InitGetEarnedScores();
		
		InitFlowerGoals();
		InitMaxCombos();
		InitMaxFlowers();
		InitMaxLines();

        InitRemoveGrass();
        InitRemoveVine();
        InitRemovethistle();
        
		yield return null;
		
        // Five or more entries use narrower cells, 80 instead of 100, so the row fits. They are
        // counted once the old entries are gone.
        if( targetGrid.GetChildList().Count >= 5 )
        {
            targetGrid.cellWidth = 80;
        }
        else
        {
            targetGrid.cellWidth = 100;
        }

		targetGrid.Reposition();
		
		yield return null;		
	}
	
	/// <summary>
	/// Reads the level data from LevelManager directly rather than from the cached copy. The goal
	/// label reads "/" followed by the score goal, and the earned label shows play_score.
	/// </summary>
	public void InitGetEarnedScores()
	{
		goalScoresLabel.text = "" + "/" + LevelManager.Instance().levelData.scoreGoal.goalValue;
		getScoresLabel.text = "" + GamePlaySetting.play_score;
	}

	
	/// <summary>
	/// Adds one element for each flower goal with a positive value. The prefab path comes from the
	/// target type's name, so a red goal loads Prefabs/LevelTargetElem/red_flower_target_elem1. The
	/// element then receives the goal and the count collected for that colour.
	/// </summary>
	void InitFlowerGoals()
	{
		if( levelData == null )
		{
			return;
		}
		
		foreach( FlowerGoal goal in levelData.flowerGoals ) 
		{
			int count = GamePlaySetting.GetFlowerCount(goal.colorType);
			int value = goal.goalValue;
			if( value > 0 )
			{
				// Load Resource
				LevelTargetElement.LevelTargetType goalType = FlowerTypeToGoalType(goal.colorType);
				string elem_resource_name = goalType.ToString() + "_elem1";
				GameObject elem_prefab = (GameObject)Resources.Load("Prefabs/LevelTargetElem/"+elem_resource_name, typeof(GameObject));
				
				// Instantiate
				GameObject newElem = (GameObject)Instantiate(elem_prefab, Vector3.zero, Quaternion.identity);

				Util.Log("Add element " + elem_resource_name);
				targetGrid.AddChild(newElem.transform);
				newElem.transform.localScale = Vector3.one;
				
				// Set Elem and Start Initialize
				LevelTargetElem1 targetElem = newElem.GetComponent<LevelTargetElem1>();

                StartCoroutine( targetElem.UpdateTargetValue(value, count) );
			}
		}
	}
	
	/// <summary>
	/// Maps the four colours that have goals to target types; any other colour gives none.
	/// </summary>
	public LevelTargetElement.LevelTargetType FlowerTypeToGoalType(Flower.ColorType colorType)
	{
		LevelTargetElement.LevelTargetType goalType = LevelTargetElement.LevelTargetType.none;
		
		switch( colorType )
		{
		case Flower.ColorType.red:
			return LevelTargetElement.LevelTargetType.red_flower_target;
		case Flower.ColorType.pink:
			return LevelTargetElement.LevelTargetType.pink_flower_target;
		case Flower.ColorType.white:
			return LevelTargetElement.LevelTargetType.white_flower_target;
		case Flower.ColorType.yellow:
			return LevelTargetElement.LevelTargetType.yellow_flower_target;
		}
		
		return goalType;
	}
	
	/// <summary>
	/// Skipped when the combo goal is zero or less. The goal is met when the best combo reached at
	/// least equals it, so a goal of 5 with a best of 5 counts as met.
	/// </summary>
	void InitMaxCombos()
	{
		if( levelData == null )
		{
			return;
		}

		if( levelData.comboGoal.maxComboValue <= 0 )
		{
			return;
		}
        
        bool isAchieve = false;
        if( GamePlaySetting.play_max_combo >= levelData.comboGoal.maxComboValue )
        {
            isAchieve = true;
        }
        
        string elem_resource_name = LevelTargetElement.LevelTargetType.max_combo_target.ToString() + "_elem1";
        GameObject elem_prefab = (GameObject)Resources.Load("Prefabs/LevelTargetElem/"+elem_resource_name, typeof(GameObject));
        GameObject newElem = (GameObject)Instantiate(elem_prefab, Vector3.zero, Quaternion.identity);
        
        targetGrid.AddChild(newElem.transform);
        newElem.transform.localScale = Vector3.one;
        
        StartCoroutine( newElem.GetComponent<LevelTargetElem1>().CompleteTargetWithValue(levelData.comboGoal.maxComboValue, isAchieve) );
    }
    

	/// <summary>
	/// Uses lineGoal.count as the goal and compares it with play_max_line; skipped when the count
	/// is zero or less.
	/// </summary>
	void InitMaxFlowers()
	{
		if( levelData == null )
		{
			return;
		}
		
		if( levelData.lineGoal.count <= 0 )
		{
			return;
		}
        
        bool isAchieve = false;
        if( GamePlaySetting.play_max_line >= levelData.lineGoal.count )
        {
            isAchieve = true;
        }
        
        string elem_resource_name = LevelTargetElement.LevelTargetType.max_flowers_target.ToString() + "_elem1";
        GameObject elem_prefab = (GameObject)Resources.Load("Prefabs/LevelTargetElem/"+elem_resource_name, typeof(GameObject));
        GameObject newElem = (GameObject)Instantiate(elem_prefab, Vector3.zero, Quaternion.identity);
        
        targetGrid.AddChild(newElem.transform);
        newElem.transform.localScale = Vector3.one;
        
        StartCoroutine( newElem.GetComponent<LevelTargetElem1>().CompleteTargetWithValue(levelData.lineGoal.count, isAchieve) );
	}

	/// <summary>
	/// Uses lineGoal.direction as the goal and compares it with play_max_direction; skipped when it
	/// is zero or less.
	/// </summary>
	void InitMaxLines()
	{
		if( levelData == null )
		{
			return;
		}
		if( levelData.lineGoal.direction <= 0 )
		{
			return;
		}
        
        bool isAchieve = false;
        if( GamePlaySetting.play_max_direction >= levelData.lineGoal.direction )
        {
            isAchieve = true;
        }
        
        string elem_resource_name = LevelTargetElement.LevelTargetType.max_lines_target.ToString() + "_elem1";
        GameObject elem_prefab = (GameObject)Resources.Load("Prefabs/LevelTargetElem/"+elem_resource_name, typeof(GameObject));
        GameObject newElem = (GameObject)Instantiate(elem_prefab, Vector3.zero, Quaternion.identity);
        
        targetGrid.AddChild(newElem.transform);
        newElem.transform.localScale = Vector3.one;
        
        StartCoroutine( newElem.GetComponent<LevelTargetElem1>().CompleteTargetWithValue(levelData.lineGoal.direction, isAchieve) );
	}

	/// <summary>
	/// Shown only when the level requires clearing all grass. LevelManager decides whether that was
	/// done, and 0 is passed as the value because this goal has no count.
	/// </summary>
	void InitRemoveGrass()
	{
		if( levelData == null )
		{
			return;
		}

		if( !levelData.IsRemoveAllGrass )
		{
			return;
		}
		
		bool isAchieve = false;
		if( LevelManager.Instance().IsOvercomeGrassRemove() )
		{
			isAchieve = true;
		}
		
        string elem_resource_name = LevelTargetElement.LevelTargetType.remove_all_grass.ToString() + "_elem1";
        GameObject elem_prefab = (GameObject)Resources.Load("Prefabs/LevelTargetElem/"+elem_resource_name, typeof(GameObject));
        GameObject newElem = (GameObject)Instantiate(elem_prefab, Vector3.zero, Quaternion.identity);
        
        targetGrid.AddChild(newElem.transform);
        newElem.transform.localScale = Vector3.one;
        
        StartCoroutine( newElem.GetComponent<LevelTargetElem1>().CompleteTargetWithValue(0, isAchieve) );
	}
	
	/// <summary>
	/// Same as InitRemoveGrass, for vines.
	/// </summary>
	void InitRemoveVine()
	{
		if( levelData == null )
		{
			return;
		}
		
		if( !levelData.IsRemoveAllVine )
		{
			return;
		}
		
		bool isAchieve = false;
		if( LevelManager.Instance().IsOvercomeVineRemove() )
		{
			isAchieve = true;
		}
		
        string elem_resource_name = LevelTargetElement.LevelTargetType.remove_all_vine.ToString() + "_elem1";
        GameObject elem_prefab = (GameObject)Resources.Load("Prefabs/LevelTargetElem/"+elem_resource_name, typeof(GameObject));
        GameObject newElem = (GameObject)Instantiate(elem_prefab, Vector3.zero, Quaternion.identity);
        
        targetGrid.AddChild(newElem.transform);
        newElem.transform.localScale = Vector3.one;
        
        StartCoroutine( newElem.GetComponent<LevelTargetElem1>().CompleteTargetWithValue(0, isAchieve) );
	}
	
	/// <summary>
	/// Same as InitRemoveGrass, for thistles.
	/// </summary>
	void InitRemovethistle()
	{
		if( levelData == null )
		{
			return;
		}
		
		if( !levelData.IsRemoveAllthistle )
		{
			return;
		}
		
		bool isAchieve = false;
		if( LevelManager.Instance().IsOvercomethistleRemove() )
		{
			isAchieve = true;
		}
		
        string elem_resource_name = LevelTargetElement.LevelTargetType.remove_all_thistle.ToString() + "_elem1";
        GameObject elem_prefab = (GameObject)Resources.Load("Prefabs/LevelTargetElem/"+elem_resource_name, typeof(GameObject));
        GameObject newElem = (GameObject)Instantiate(elem_prefab, Vector3.zero, Quaternion.identity);
        
        targetGrid.AddChild(newElem.transform);
        newElem.transform.localScale = Vector3.one;
        
        StartCoroutine( newElem.GetComponent<LevelTargetElem1>().CompleteTargetWithValue(0, isAchieve) );
	}
	
   /// <summary>
   /// Undoes the level-selection lock and the banner set by ShowDialog; RESULT is left as it is.
   /// </summary>
   public void HideDialog()
   {
		this.gameObject.SetActive(false);
		
		Singleton<AdManager>.Instance.HideBannerAds();
		
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
	}
	
	/// <summary>
	/// RESULT is set before hiding, so it already reads Exit once the dialog is gone.
	/// </summary>
	public void OnExitDialog()
	{
		RESULT = DialogResultType.Exit;
		HideDialog();
	}
	
	/// <summary>
	/// RESULT is set before hiding, so it already reads Replay once the dialog is gone.
	/// </summary>
	public void OnReplayDialog()
	{
		RESULT = DialogResultType.Replay;	
		HideDialog();
	}
}
