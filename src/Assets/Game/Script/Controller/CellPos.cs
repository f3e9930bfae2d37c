/*
 * Holds a mutable grid coordinate as a pair of public column and row integers.
 */
using UnityEngine;


namespace Assets.Game.Script.Controller
{
	public class CellPos
	{
		public int col;
		public int row;
		public CellPos(int col,int row)
		{
			this.col = col;
				this.row = row;
		}
		/// <summary>
		/// Starts at column 0, row 0.
		/// </summary>
		public CellPos()
		{
			col = 0;
			row = 0;
		}
	}
}
