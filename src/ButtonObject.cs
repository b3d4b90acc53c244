using UnityEngine;
using System.Collections.Generic;
//----------------------------------------------------------------------------
/// <summary>
/// <c> Stores data about a button object on the game board </c>
/// </summary>
public class ButtonObject : CoordinateObject {
	//---------- private member variables ------------
	private TypeDefine.eSTATE eState; // <c> the current state, is this button currently being pressed ? </c>
	private List<BlockWallObject> arrAffectedWalls; // <c> a reference to the walls that this button can turn off (can be more than one) </c>
	//--------------------------------------------------


	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> a reference to the walls that this button can turn off (can be more than one) </c>
	/// </summary>
	public List<BlockWallObject> ArrAffectedWalls
	{
		get { return this.arrAffectedWalls; }
	}
	//-------------------------------------------
	
	
	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> the current state, is this button currently being pressed ? </c>
	/// </summary>
	public TypeDefine.eSTATE EState
	{
		get { return this.eState; }
		set { this.eState = value; }
	}
	//-------------------------------------------


	public ButtonObject() {
		this.eState = TypeDefine.eSTATE.eSTATE_INACTIVE;

		this.arrAffectedWalls = new List<BlockWallObject>();
	}

	/// <summary>
	/// The normals are not copied and stay at the default up vector.
	/// </summary>
	public ButtonObject( CoordinateObject baseObject ) {
		this.eState = TypeDefine.eSTATE.eSTATE_INACTIVE;

		// Affected walls start empty; callers fill the list through ArrAffectedWalls after
		// construction.
		this.arrAffectedWalls = new List<BlockWallObject>();

		this.posX		= baseObject.posX;
		this.posY		= baseObject.posY;
		this.position	= baseObject.position;
		this.gameObject	= baseObject.gameObject;
		this.type		= baseObject.type;
		this.color		= baseObject.color;
	}
	
	
	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// <c> For the button and its affected walls, flip their state </c>
	/// </summary>
	private void FlipWalls() {
		// Each wall toggles independently, so two buttons sharing a wall cancel each other out
		// when both are held.
		foreach (BlockWallObject wall in arrAffectedWalls) {
			// Going inactive plays the close animation and going active plays the open one; the
			// animation names are the reverse of the state names.
			if (wall.EState == TypeDefine.eSTATE.eSTATE_ACTIVE) {
				wall.SetWallInactive();
				wall.AnimateCloseWall();
			}
			else {
				wall.SetWallActive();
				wall.AnimateOpenWall();
			}
		}
	}
	
	/// <summary>
	/// <c> the button has been pressed, flip the wall states </c>
	/// </summary>
	public void ButtonPressed() {
		// The state check makes repeated press calls harmless, so a wall is flipped only once per
		// press.
		if(eState == TypeDefine.eSTATE.eSTATE_INACTIVE)
		{
			eState = TypeDefine.eSTATE.eSTATE_ACTIVE;
			FlipWalls();
		}
	}

	/// <summary>
	/// <c> the button has been released, flip the wall states back </c>
	/// </summary>
	public void ButtonReleased() {
		// A release without a prior press does nothing, keeping the walls in step with the button
		// state.
		if(eState == TypeDefine.eSTATE.eSTATE_ACTIVE)
		{
			eState = TypeDefine.eSTATE.eSTATE_INACTIVE;
			// Flipping again restores every affected wall to the state it had before the press.
			FlipWalls();
		}
	}
}
