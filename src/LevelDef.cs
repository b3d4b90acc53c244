using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level as LogicDB.GetLevel builds it from its Id string: the board size and its items.
/// </summary>
public class LevelDef
{
	public string StringId;
	public string ShortestSolution;
	public string Name;
	public int BestMovesOffset;
	public int BestMovesLen;
	public Vector3 BoardDimensions;
	public List<GameBoardItem> Items = new List<GameBoardItem>();
}
