using UnityEngine;
using System.Collections.Generic;

public class WorldObject {
	private string name; // name of this world
	/// <summary>
	/// Stage order, not a display name; worlds are sequenced by this value.
	/// </summary>
	private int worldID;// <c> refers to the stage order  </c>

	private TypeDefine.eWORLDTHEME eTheme; // <c>  the color theme of this world </c>
	/// <summary>
	/// Zero, the default, places no star requirement on the world.
	/// </summary>
	private int starLimitAmount; // <c> the number of stars that need to be earned to unlock this world </c>
	/// <summary>
	/// Maps a world starts with unlocked regardless of stars earned.
	/// </summary>
	private int initUnlockedMaps; // the number of free maps bundled with each world
	private List<MapObject> arrMaps; // <c>  a list of maps that this world is going to display </c>
	
	public WorldObject() {
		// The map list starts empty and is never replaced, so ArrMaps never returns null.
		this.arrMaps = new List<MapObject>();
		this.eTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_DEFAULT;
		this.starLimitAmount = 0;
		this.initUnlockedMaps = 0;
		// The name is not set here and stays null until assigned.
		this.worldID = 0;
	}
	
	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> the number of free maps bundled with this world </c>
	/// </summary>
	public int InitUnlockedMaps
	{
		get { return this.initUnlockedMaps; }
		set { this.initUnlockedMaps = value; }
	}
	//-------------------------------------------
	
	
	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> this are referring to the ORDER of the stage, not necessairly the name of the stage </c>
	/// </summary>
	public int WorldID
	{
		get { return this.worldID; }
		set { this.worldID = value; }
	}
	//-------------------------------------------

	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> The name of the world, used for UI purposes so the player knows what world they are choosing </c>
	/// </summary>
	public string Name
	{
		get { return this.name; }
		set { this.name = value; }
	}
	//-------------------------------------------


	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> a reference to the list of maps that are in this list </c>
	/// </summary>
	public List<MapObject> ArrMaps
	{
		// Returns the live list, so maps are added to a world through this property.
		get { return this.arrMaps; }
	}
	//-------------------------------------------
	
	
	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> the number of star required to unlock this world </c>
	/// </summary>
	public int StarLimitAmount
	{
		get { return this.starLimitAmount; }
		set { this.starLimitAmount = value; }
	}
	//-------------------------------------------
	
	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> the visual theme of this world </c>
	/// </summary>
	public TypeDefine.eWORLDTHEME ETheme
	{
		get { return this.eTheme; }
		set { this.eTheme = value; }
	}
	//-------------------------------------------
}
