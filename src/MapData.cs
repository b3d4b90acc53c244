using UnityEngine;

/// <summary>
/// <c> The level a world map button stands for </c>
/// </summary>
public class MapData : MonoBehaviour {
	public string mapID;
	public int starsRequired;
	public int buttongridIndex;		// <c> index into the button grid's buttons </c>
	public ButtonGrid grid;
}
