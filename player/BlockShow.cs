using System.Globalization;
using UnityEngine;

/// <summary>The start's description of a puzzle block, for the show command.</summary>
public static class BlockShow
{
	/// <summary>"block KIND [COLOUR] column C row R at (X, Y)" for an object with a Block component on the board, else null.</summary>
	public static string Describe(GameObject o)
	{
		Block block = o.GetComponent<Block>();
		if (block == null)
		{
			return null;
		}
		PuzzleBoard board = Object.FindObjectOfType<PuzzleBoard>();
		int row = board != null && board.lines != null && block.Column < board.lines.Count ? board.GetRow(block) : -1;
		ColorBlock colored = block as ColorBlock;
		string kind = block.GetType().Name + (block.Connections.Length > 0 ? " chained" : "");
		return string.Format(CultureInfo.InvariantCulture, "block {0}{1} column {2} row {3} at ({4:0}, {5:0})",
			kind, colored != null ? " " + colored.Color : "", block.Column, row, block.Position.x, block.Position.y);
	}
}
