using UnityEngine;
using System.Collections.Generic;

//----------------------------------------------------------------------------
/// <summary>
/// <c> Holds data about each level </c>
/// </summary>
public class MapObject {
	//---------- private member variables ------------
	private string mapID;
	private int x;
	private int y;
	private int globalMapNumber;
	/// <summary>
	/// Several worlds can reuse the same local number, so it is only unique within one world.
	/// </summary>
	private int localMapNumber;			// <c> local map number is used to order the levels in a json file </c>
	private int starAmountToUnlock;
	/// <summary>
	/// Holds one star threshold per progression target, in the order they are added; it starts
	/// empty, never null.
	/// </summary>
	private List<int> arrPointLimitStarAmounts;

	//--------------------------------------------------

	public MapObject() {


		// The ID starts empty rather than null, so comparisons on an unset map do not throw.
		this.mapID      	= string.Empty;
		this.x       		= 0;
		this.y       		= 0;
		this.globalMapNumber= 0;
		this.localMapNumber = 0;
		this.starAmountToUnlock = 0;
		this.arrPointLimitStarAmounts = new List<int>();
	}

	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> How many stars do we need to unlock this map </c>
	/// </summary>
	public int StarAmountToUnlock
	{
		get { return this.starAmountToUnlock; }
		set { this.starAmountToUnlock = value; }
	}
	//-------------------------------------------

	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> the star amounts for each level progression target </c>
	/// </summary>
	public List<int> ArrStarPointAmounts
	{
		// Returns the live list, so callers add thresholds directly to it.
		get { return this.arrPointLimitStarAmounts; }
	}
	//-------------------------------------------

	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> X coordinate of the map object </c>
	/// </summary>
	public int X
	{
		get { return this.x; }
		set { this.x = value; }
	}
	//-------------------------------------------

	
	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> Y coordinate of the map object </c>
	/// </summary>
	public int Y
	{
		get { return this.y; }
		set { this.y = value; }
	}
	//-------------------------------------------


	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> map number out of ALL maps in the game </c>
	/// </summary>
	public int GlobalMapNumber
	{
		get { return this.globalMapNumber; }
		set { this.globalMapNumber = value; }
	}
	//-------------------------------------------
	
	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> map number out of the maps LOCAL to this world </c>
	/// </summary>
	public int LocalMapNumber
	{
		get { return this.localMapNumber; }
		set { this.localMapNumber = value; }
	}
	//-------------------------------------------

	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> the unique ID given to this particular map file </c>
	/// </summary>
	public string MapID
	{
		get { return this.mapID; }
		set { this.mapID = value; }
	}
	//-------------------------------------------
}
