/*
 * Creates Flower objects placed at a given column and row, and provides a hero-coin index that
 * reads the current level's three star score goals and the current level number.
 */
using UnityEngine;

public class FlowerGenerator : Singleton<FlowerGenerator>
{
    void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
	
	/// <summary>
	/// Returns a new Flower with only col and row set from the arguments; no other field is
	/// assigned here.
	/// </summary>
	internal Flower GenerateFlower(int col, int row)
	{
		int num = 0;
		
		int random_number = Random.Range(0, num	* 121);
		if(num > 0)
			random_number %= num;
		
		Flower flower = new Flower();
		
		flower.col = col;
		flower.row = row;
		
		return flower;
	}
	
	public int GenerateHeroCoin()
	{
	    int heroIndex = 0;
	
	    //Get Three Values of Score
	    int iScore1 = LevelManager.Instance().levelData.scoreGoal.star1Value;
	    int iScore2 = LevelManager.Instance().levelData.scoreGoal.star2Value;
	    int iScore3 = LevelManager.Instance().levelData.scoreGoal.star3Value;
	
	    int level = GameSetting.curLevel;
	
	    return heroIndex;
	}
}
