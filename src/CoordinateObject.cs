using UnityEngine;

//----------------------------------------------------------------------------
/// <summary>
/// <c> the basic object that stores data about the cell, and what it contains </c>
/// </summary>
public class CoordinateObject {

	//---------- public member variables ------------
	public int posX = 0;							// <c> X axis position in the dictionary </c>
	public int posY = 0;							// <c> Y axis position in the dictionary </c>
	public Vector3			position;						// <c> global position </c>
	public Vector3			currentNormal;
	public Vector3			desiredNormal;
	public GameObject		gameObject;						// <c> reference to the game object </c>
	public TypeDefine.eTYPE type = TypeDefine.eTYPE.eTYPE_UNKNOWN;
	public TypeDefine.eCOLOR color = TypeDefine.eCOLOR.eCOLOR_NONE;
	//-----------------------------------------------

	public CoordinateObject() {
		posX = 0;
		posY = 0;
		gameObject = null;
		// Both normals start pointing up along Y; the two fields are separate copies of the same
		// vector.
		desiredNormal = currentNormal = new Vector3(0, 1, 0);
	}
}
