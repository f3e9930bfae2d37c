/*
 * Builds and refreshes the row of level goal indicators for a play or level-select panel.
 * InitTargetPanel has each Init method, in a fixed order, append a goal type when the level data
 * enables it. It then picks the slot set whose size equals the number of goals, loads one prefab
 * per goal from Resources, parents it under the matching slot and records it by type. Each Update
 * method looks its type up and starts a coroutine on the element with the goal value and current
 * progress, so goals absent from the level or never instantiated are skipped silently.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetPanel : MonoBehaviour {
	public enum PanelType{
		play_top_panel,
		level_select_panel
	}

	private PanelType				panel_type;

	private LevelData				levelData;
	/// <summary>
	/// Slot sets for one to five goals. The set whose length matches the goal count is used, so
	/// each array should hold exactly that many slot objects in the inspector.
	/// </summary>
	public GameObject[] 			levelTarget1 = new GameObject[1];
	public GameObject[] 			levelTarget2 = new GameObject[2];
	public GameObject[] 			levelTarget3 = new GameObject[3];
	public GameObject[] 			levelTarget4 = new GameObject[4];
	public GameObject[] 			levelTarget5 = new GameObject[5];
	/// <summary>
	/// Each goal type may be added only once. A repeated type in targetTypes makes Dictionary.Add
	/// throw.
	/// </summary>
	private Dictionary<LevelTargetElement.LevelTargetType, LevelTargetElement> levelTargetElements = new Dictionary<LevelTargetElement.LevelTargetType, LevelTargetElement>();
	private List<LevelTargetElement.LevelTargetType> targetTypes = new List<LevelTargetElement.LevelTargetType>();
	/// <summary>
	/// Goal count from the last InitTargetPanel call; zero before it.
	/// </summary>
	private int totalTargets = 0;

	/// <summary>
	/// Returns null for a type the level has no goal for, or when the panel was built in editor
	/// mode and no elements exist.
	/// </summary>
	public LevelTargetElement GetTargetPanelPosition(LevelTargetElement.LevelTargetType target_type)
	{
		LevelTargetElement ret = null;
		if(levelTargetElements.TryGetValue(target_type, out ret)){
			return ret;
		}

		return null;
	}

	public int GetTotalTargets(){
		return totalTargets;
	}

	/// <summary>
	/// Order matters. ResetAllTargets clears old children and both collections before the Init*
	/// methods refill targetTypes, and totalTargets must be set before GetPrefabParentList is used.
	/// </summary>
	public void InitTargetPanel(LevelData levelData, bool isEditor, PanelType panelType = PanelType.play_top_panel)
	{		
		panel_type = panelType;

		LevelTargetElement levelTargetElement = null;
		this.levelData = levelData;

		ResetAllTargets(isEditor);
		InitFlowerGoals();
		InitMaxCombos();
		InitMaxFlowers();
		InitMaxLines();
		InitRemoveGrass();
		InitRemoveVine();
		InitRemovethistle();

		// Chooses the slot set: for example, two flower goals plus a combo goal give 3 and use
		// levelTarget3. Only counts from one to five have a slot set.
		totalTargets = this.targetTypes.Count;

		for(int i = 0 ; i < targetTypes.Count; ++i){
			LevelTargetElement.LevelTargetType type = targetTypes[i];
			string file_path = type.ToString() + "_elem";

			// Play panels load the _elem prefab and level-select panels the _elem2 one, e.g.
			// Prefabs/LevelTargetElem/max_combo_target_elem2.
			if(panelType == PanelType.play_top_panel){
				file_path = type.ToString()+"_elem";
			}else{
				file_path = type.ToString()+"_elem2";
			}
			
			GameObject original = (GameObject)Resources.Load("Prefabs/LevelTargetElem/"+file_path, typeof(GameObject));
			GameObject levelTargetObj = null;

			// In editor mode nothing is instantiated or recorded, so the dictionary stays empty
			// and the Update calls below find no elements.
			if(isEditor){

			}else{
				levelTargetObj = (GameObject)Instantiate( original, Vector3.zero, Quaternion.identity );
				
				// Slot i receives the i-th goal, so slots fill in Init order: flower goals first,
				// then combo, flowers, lines, grass, vine and thistle.
				levelTargetObj.transform.parent = GetPrefabParentList()[i].transform;
				Util.Log(GetPrefabParentList()[i].transform.gameObject.name);
				
				// Reset after parenting so the element sits exactly on its slot, at unit scale and
				// with no rotation.
				levelTargetObj.transform.localScale = Vector3.one;
				levelTargetObj.transform.localRotation = Quaternion.identity;
				levelTargetObj.transform.localPosition = Vector3.zero;

				levelTargetElement = levelTargetObj.GetComponent<LevelTargetElement>();

				if(panelType == PanelType.level_select_panel){
					levelTargetElement.isFirstTarget = true;
				}
					
				levelTargetElements.Add(targetTypes[i], levelTargetElement);
				Util.Log(levelTargetObj.transform.parent.gameObject.name.ToString() + "," + levelTargetObj.transform.parent.gameObject.name.ToString());
			}
		}

		// Pushes the current progress into the new elements straight away.
		UpdateFlowerGoals();
		UpdateMaxCombos();
		UpdateMaxFlowers();
		UpdateMaxLines();
		UpdateRemoveAllGrass ();
		UpdateRemoveAllVines ();
		UpdateRemoveAllthistles ();
	}

	private GameObject[] GetPrefabParentList()
	{
		if(totalTargets == 1){
			return levelTarget1;
		}else if(totalTargets == 2){
			return levelTarget2;
		}else if(totalTargets == 3){
			return levelTarget3;
		}else if(totalTargets == 4){
			return levelTarget4;
		}else if(totalTargets == 5){
			return levelTarget5;
		}else{
			return null;
		}
	}

	/// <summary>
	/// Clears all five slot sets, not just the last one used, because the goal count, and so the
	/// slot set, can change between levels.
	/// </summary>
	public void ResetAllTargets(bool isEditor)
	{
		ClearElement(isEditor, levelTarget1);
		ClearElement(isEditor, levelTarget2);
		ClearElement(isEditor, levelTarget3);
		ClearElement(isEditor, levelTarget4);
		ClearElement(isEditor, levelTarget5);

		this.targetTypes.Clear();
		this.levelTargetElements.Clear();
	}

	private void ClearElement(bool isEditor, GameObject[] list)
	{
		foreach(GameObject target in list){
			for(int i = target.transform.childCount - 1; i >= 0 ; --i){
				GameObject child = target.transform.GetChild(i).gameObject;
				// Detached first because Destroy only takes effect at the end of the frame;
				// otherwise the old child would still count among the slot's children next to the
				// new element.
				child.transform.parent = null;

				if(target != null){
					// Editor callers need DestroyImmediate, as Destroy is not allowed outside play
					// mode.
					if(isEditor){
						DestroyImmediate(child);
					}else{
						Destroy(child);
					}
				}
			}
		}
	}

	//<= Init Functions
	private void InitFlowerGoals()
	{
		if(levelData == null) return;

		for(int i = 0; i < levelData.flowerGoals.Count; ++i){
			int cur_value = GamePlaySetting.GetFlowerCount(levelData.flowerGoals[i].colorType);
			int goalValue = levelData.flowerGoals[i].goalValue;

			// Only flower goals with a positive goal value appear. Each color becomes its goal
			// type through FlowerTypeToGoalType, so two goals of one color give the same type
			// twice.
			if(goalValue > 0){
				this.targetTypes.Add(FlowerTypeToGoalType(levelData.flowerGoals[i].colorType));
			}
		}
	}

	public void UpdateFlowerGoals()
	{
		if(levelData == null) return;

		for(int i = 0; i < levelData.flowerGoals.Count; ++i){
			int cur_value = GamePlaySetting.GetFlowerCount(levelData.flowerGoals[i].colorType);
			int goalValue = levelData.flowerGoals[i].goalValue;

			LevelTargetElement element;

			if( ( this.levelTargetElements.TryGetValue(FlowerTypeToGoalType(levelData.flowerGoals[i].colorType), out element) ) == true ){
				// Passes the goal and the count collected so far for that color from
				// GamePlaySetting.
				StartCoroutine(element.UpdateTargetValue(goalValue, cur_value));
			}
		}
	}

	public LevelTargetElement.LevelTargetType FlowerTypeToGoalType(Flower.ColorType colorType)
	{
		// Colors other than the four handled map to none.
		LevelTargetElement.LevelTargetType ret = LevelTargetElement.LevelTargetType.none;

		switch(colorType){
			case Flower.ColorType.red:
				return LevelTargetElement.LevelTargetType.red_flower_target;
			case Flower.ColorType.pink:
				return LevelTargetElement.LevelTargetType.pink_flower_target;
			case Flower.ColorType.white:
				return LevelTargetElement.LevelTargetType.white_flower_target;
			case Flower.ColorType.yellow:
				return LevelTargetElement.LevelTargetType.yellow_flower_target;		
			default:
				return ret;
		}

	}

	private void InitMaxCombos()
	{		
		if(levelData == null) return;

		// The same positive-value test appears in UpdateMaxCombos, keeping Init and Update in step
		// for the combo goal.
		if(levelData.comboGoal.maxComboValue <= 0) return;

		this.targetTypes.Add(LevelTargetElement.LevelTargetType.max_combo_target);
	}

	public void UpdateMaxCombos()
	{
		if(levelData == null) return;
		
		if(levelData.comboGoal.maxComboValue <= 0) return;

		LevelTargetElement element;

		bool checkMode = false;

		// checkMode is true once the best combo has reached the goal, e.g. goal 10 with
		// play_max_combo 12.
		if(GamePlaySetting.play_max_combo >= levelData.comboGoal.maxComboValue){
			checkMode = true;
		}

		if( ( this.levelTargetElements.TryGetValue(LevelTargetElement.LevelTargetType.max_combo_target, out element) ) == true ){
			StartCoroutine(element.CompleteTargetWithValue(levelData.comboGoal.maxComboValue, checkMode));
		}		
	}

	private void InitMaxFlowers()
	{		
		if(levelData == null) return;
		
		// max_flowers_target is driven by lineGoal.count, which UpdateMaxFlowers compares with
		// play_max_line.
		if(levelData.lineGoal.count <= 0) return;

		this.targetTypes.Add(LevelTargetElement.LevelTargetType.max_flowers_target);
	}
	
	public void UpdateMaxFlowers()
	{
		if(levelData == null) return;
		
		if(levelData.lineGoal.count <= 0) return;

		LevelTargetElement element;

		bool checkMode = false;

		if(GamePlaySetting.play_max_line >= levelData.lineGoal.count){
			checkMode = true;
		}

		if( ( this.levelTargetElements.TryGetValue(LevelTargetElement.LevelTargetType.max_flowers_target, out element) ) == true ){
			StartCoroutine(element.CompleteTargetWithValue(levelData.lineGoal.count, checkMode));
		}	
	}

	private void InitMaxLines()
	{
		if(levelData == null) return;
		
		// max_lines_target is driven by lineGoal.direction, which UpdateMaxLines compares with
		// play_max_direction.
		if(levelData.lineGoal.direction <= 0) return;

		this.targetTypes.Add(LevelTargetElement.LevelTargetType.max_lines_target);
	}
	
	public void UpdateMaxLines()
	{
		if(levelData == null) return;
		
		if(levelData.lineGoal.direction <= 0) return;

		LevelTargetElement element;

		bool checkMode = false;

		if(GamePlaySetting.play_max_direction >= levelData.lineGoal.direction){
			checkMode = true;
		}

		if( ( this.levelTargetElements.TryGetValue(LevelTargetElement.LevelTargetType.max_lines_target, out element) ) == true ){
			StartCoroutine(element.CompleteTargetWithValue(levelData.lineGoal.direction, checkMode));
		}	
	}

	//Remove Grass
	private void InitRemoveGrass ()
	{
		if(levelData == null) return;
		
		if(!levelData.IsRemoveAllGrass) return;

		this.targetTypes.Add(LevelTargetElement.LevelTargetType.remove_all_grass);
	}

	public void UpdateRemoveAllGrass ()
	{
		if(levelData == null) return;

		if(!levelData.IsRemoveAllGrass) return;
		
		LevelTargetElement element;
		
		bool checkMode = false;
		
		// Completion here comes from LevelManager rather than a counted value, so the element is
		// given 0 as its value. The vine and thistle goals work the same way.
		if(LevelManager.Instance().IsOvercomeGrassRemove()){
			checkMode = true;
		}
		
		if( ( this.levelTargetElements.TryGetValue(LevelTargetElement.LevelTargetType.remove_all_grass, out element) ) == true ){
			StartCoroutine(element.CompleteTargetWithValue(0, checkMode));
		}	
	}

	//Remove Vine
	private void InitRemoveVine ()
	{
		if(levelData == null) return;
		
		if(!levelData.IsRemoveAllVine) return;

		this.targetTypes.Add(LevelTargetElement.LevelTargetType.remove_all_vine);
	}
	
	public void UpdateRemoveAllVines ()
	{
		if(levelData == null) return;
	
		if(!levelData.IsRemoveAllVine) return;

		LevelTargetElement element;
		
		bool checkMode = false;
		
		if(LevelManager.Instance().IsOvercomeVineRemove()){
			checkMode = true;
		}
		
		if( ( this.levelTargetElements.TryGetValue(LevelTargetElement.LevelTargetType.remove_all_vine, out element) ) == true ){
			StartCoroutine(element.CompleteTargetWithValue(0, checkMode));
		}	
	}


	//Remove thistle
	private void InitRemovethistle ()
	{
		if(levelData == null) return;
		
		if(!levelData.IsRemoveAllthistle) return;
		
		this.targetTypes.Add(LevelTargetElement.LevelTargetType.remove_all_thistle);
	}
	
	public void UpdateRemoveAllthistles ()
	{
		if(levelData == null) return;
		
		if(!levelData.IsRemoveAllthistle) return;
		
		LevelTargetElement element;
		
		bool checkMode = false;
		
		if(LevelManager.Instance().IsOvercomethistleRemove()){
			checkMode = true;
		}
		
		if( ( this.levelTargetElements.TryGetValue(LevelTargetElement.LevelTargetType.remove_all_thistle, out element) ) == true ){
			StartCoroutine(element.CompleteTargetWithValue(0, checkMode));
		}	
	}
	//=> Update Functions
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}
}
