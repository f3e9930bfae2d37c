/*
 * Shows a level's goals before play. OpenDialog fills the score, combo, line and same-flower
 * sections from LevelData and then shows the dialog. Each optional section is first dimmed to
 * alpha 0.2 with zero values and becomes fully opaque, showing its value, only when its goal is
 * set.
 */
using UnityEngine;

public class LevelTargetDialog : MonoBehaviour {

	public TMPro.TextMeshPro scoreText;
	public SpriteRenderer[] flowers_renderers;
    public TMPro.TextMeshPro[] flowers_texts;
	public SpriteRenderer combo_renderer;
	public TMPro.TextMeshPro combo_text;
	public SpriteRenderer lines_renderer;
	public TMPro.TextMeshPro[] lines_text;
	
	public SpriteRenderer same_flowers_renderer;
	public TMPro.TextMeshPro[] same_flower_text;
	/// <summary>
	/// Alpha for goals the level does not use.
	/// </summary>
	float inactive_alpha = 0.2f;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void OpenDialog( LevelData levelData )
	{
		LoadScoreGoal( levelData );
		LoadFlowerGoals( levelData );
		LoadComboGoal( levelData );
		LoadLinesGoal( levelData );
		LoadSameFlowerGoal( levelData );
		this.gameObject.SetActive( true );
	}

	private void LoadFlowerGoals( LevelData levelData )
	{
	}

	private void LoadScoreGoal( LevelData levelData )
	{
		scoreText.text = levelData.scoreGoal.goalValue.ToString();
	}

	private void LoadComboGoal(  LevelData levelData )
	{
		// Dims the icon and text first, so a level without a combo goal still clears values left
		// from the previous level.
		Color new_color = combo_renderer.color;
		new_color.a = inactive_alpha;
		combo_renderer.color = new_color;
		new_color = combo_text.color;
		new_color.a = inactive_alpha;
		combo_text.color = new_color;
		combo_text.text = "x 0";

		// A combo goal counts only when maxComboValue is positive; a value of 5 shows x 5.
		if( levelData == null || levelData.comboGoal.maxComboValue <= 0)
			return;
			
		new_color = combo_renderer.color;
		new_color.a = 1f;
		combo_renderer.color = new_color;
		new_color = combo_text.color;
		new_color.a = 1f;
		combo_text.color = new_color;
		combo_text.text = "x " + levelData.comboGoal.maxComboValue.ToString();

	}

	private void LoadLinesGoal( LevelData levelData )
	{
		Color new_color = lines_renderer.color;
		new_color.a = inactive_alpha;
		lines_renderer.color = new_color;
		
		// lines_text needs at least two labels; both show the same value.
		for(int i = 0 ; i < 2 ; i++)
		{
			new_color = lines_text[ i ].color;
			new_color.a = inactive_alpha;
			lines_text[ i ].color = new_color;
			lines_text[ i ].text = "0";
		}
		// Lit only when lineGoal.direction is positive, and that number fills both labels.
		if( levelData == null || levelData.lineGoal.direction <= 0)
			return;
			
		new_color = lines_renderer.color;
		new_color.a = 1f;
		lines_renderer.color = new_color;
		for(int i = 0 ; i < 2 ; i++)
		{
			new_color = lines_text[ i ].color;
			new_color.a = 1f;
			lines_text[ i ].color = new_color;
			lines_text[ i ].text = levelData.lineGoal.direction.ToString();
		}
	}

	private void LoadSameFlowerGoal( LevelData levelData ) {
		
		Color new_color = same_flowers_renderer.color;
		new_color.a = inactive_alpha;
		same_flowers_renderer.color = new_color;
		
		for(int i = 0 ; i < 2 ; i++)
		{
			new_color = same_flower_text[ i ].color;
			new_color.a = inactive_alpha;
			same_flower_text[ i ].color = new_color;
			same_flower_text[ i ].text = "0";
		}
		
		// Lit only when lineGoal.count is positive, and that count fills both same-flower labels.
		if( levelData == null || levelData.lineGoal.count <= 0)
			return;
		
		new_color = same_flowers_renderer.color;
		new_color.a = 1f;
		same_flowers_renderer.color = new_color;
		for(int i = 0 ; i < 2 ; i++)
		{
			new_color = same_flower_text[ i ].color;
			new_color.a = 1f;
			same_flower_text[ i ].color = new_color;
			same_flower_text[ i ].text = levelData.lineGoal.count.ToString();
		}
	}

	public void HideDialog()
	{
		this.gameObject.SetActive( false );
	}
}
