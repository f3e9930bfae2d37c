/*
 * Collects one batch of board changes (cells to clear, flowers to change and flowers to add) and
 * tags it with its cause, a color and a cell position.
 */
using UnityEngine;
using System.Collections.Generic;

public class RemoveCellGroup{
	public enum RemoveCellGroup_SourceType{
		general					= 0,
		stem_flower				= 1,
		bomb_flower				= 2,
		create					= 3,
		
		item_pollen_sac			= 4,
		item_score				= 5,
		item_magic				= 6,
		item_scissor			= 7,
		item_more_flower_after_end	= 8,
		item_bomb				= 9,
	}
	
	public RemoveCellGroup_SourceType sourceType;
	
	public List<GameCell> removeGameCellList = new List<GameCell>();
	public List<Flower> changeFlowerList = new List<Flower>();
	public List<Flower> newFlowerList = new List<Flower>();
	
	public Flower.ColorType color;
	
	public int col;
	public int row;
}
