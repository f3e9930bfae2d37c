/*
 * Describes a straight run of board cells by its start cell, direction and length, and expands it
 * into coordinates. Each direction is a column and row step, so cell n is the start plus n steps.
 * IsCross tests whether two runs share a cell, and GetColor reads the board through
 * GamePlaySetting to report the run's first qualifying flower color.
 */
using UnityEngine;

public class MatchLine {
	public enum LineType{LT_HORZ, LT_VERT, LT_DIAG1, LT_DIAG2}
	
	public LineType line_type;
	public int startCol;
	public int startRow;
	public int count;
	public MatchLine(LineType type, int start_col, int start_row, int count){
		this.startCol = start_col;
		this.startRow = start_row;
		this.line_type = type;
		this.count = count;
	}
	
	/// <summary>
	/// For example, LT_DIAG2 starting at col 4, row 0 with count 3 gives cols {4,3,2} and rows
	/// {0,1,2}.
	/// </summary>
	public void GetMatchArray(out int[] cols, out int[] rows){
		int[] c = new int[count];
		int[] r = new int[count];
		
		int stepCol = 1, stepRow = 1;
		if(line_type == LineType.LT_HORZ){
			stepCol = 1; stepRow = 0;
		}else if(line_type == LineType.LT_VERT){
			stepCol = 0; stepRow = 1;
		}else if(line_type == LineType.LT_DIAG1){
			stepCol = 1; stepRow = 1;
		}else if(line_type == LineType.LT_DIAG2){
			stepCol = -1; stepRow = 1;
		}
		
		for(int n=0;n<count;n++){
			c[n] = startCol + stepCol * n;
			r[n] = startRow + stepRow * n;
		}
		cols = c;
		rows = r;
	}
	
	/// <summary>
	/// Checks every cell of this line against every cell of the other, so the cost is the product
	/// of the two counts; it returns at the first shared cell.
	/// </summary>
	public bool IsCross(MatchLine line){
		int stepCol = 1, stepRow = 1;
		GetLineDirection(out stepCol, out stepRow);
		
		for(int n=0; n < count; n++){
			int col = startCol + stepCol * n;
			int row = startRow + stepRow * n;
			if(line.Contains(col, row)){
				return true;
			}
		}
		return false;
	}
	
	private bool Contains(int arg_col, int arg_row){
		
		int stepCol = 1, stepRow = 1;
		GetLineDirection(out stepCol, out stepRow);
		
		
		for(int n =0 ;n< count;n++){
			int col = startCol + stepCol * n;
			int row = startRow + stepRow * n;
			
			if(col == arg_col && row == arg_row){
				return true;
			}
		}
		return false;
	}
	
	internal void GetLineDirection (out int stepCol, out int stepRow)
	{
			stepCol = 1; stepRow = 1;
		 if (line_type == LineType.LT_HORZ) {
						stepCol = 1;
						stepRow = 0;
				} else if (line_type == LineType.LT_VERT) {
						stepCol = 0;
						stepRow = 1;
				} else if (line_type == LineType.LT_DIAG1) {
						stepCol = 1;
						stepRow = 1;
				} else if (line_type == LineType.LT_DIAG2) {
						stepCol = -1;
						stepRow = 1;
				}
	}
	
	internal Flower.ColorType GetColor ()
	{
		int stepCol = 1, stepRow = 1;
		GetLineDirection(out stepCol, out stepRow);
		
		
		for(int n =0 ;n< count;n++){
			int col = startCol + stepCol * n;
			int row = startRow + stepRow * n;
			
			GameCell gameCell = GamePlaySetting.gameBoard.GetCell(col,row);
			if(gameCell != null && gameCell.flowerObject != null){
				// Only colors whose enum value is at or above red count, so empty cells and lower
				// values are passed over; if no cell qualifies, the line reports none.
				if(gameCell.flowerObject.flower.colorType >= Flower.ColorType.red){
					return gameCell.flowerObject.flower.colorType;
					
				}
			}
			
		}
		return Flower.ColorType.none;
		
		
	}
}
