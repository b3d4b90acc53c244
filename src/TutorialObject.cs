using UnityEngine;
/// <summary>
/// <c> Defines what the player must do in the tutorial to advance forward </c>
/// </summary>
public class TutorialObject {

	public TypeDefine.eTUTORIALACTION action = TypeDefine.eTUTORIALACTION.eTUTORIALACTION_UNKNOWN;	// <c> what action does the player need to take to advance forward</c>
	public float targetRotation = 0.0f;	// <c> the target rotation that the board needs to be at before advancing to the next step</c>
	/// <summary>
	/// Defaults to zero in every constructor except the five-argument one.
	/// </summary>
	public float targetLength = 0.0f; // <c> the length of the target rotation, so how many of those actions must the player take before advancing to the next tutorial</c>
	public string tutorialText = string.Empty;	// <c> text that accompanies this tutorial step </c>
	/// <summary>
	/// Only the five-argument constructor sets this, so the other constructors leave it at the
	/// enum's zero value.
	/// </summary>
	public TypeDefine.eDIRECTION wantedDirection;

	public TutorialObject()
	{
		this.action = TypeDefine.eTUTORIALACTION.eTUTORIALACTION_UNKNOWN;
		this.targetRotation = 0.0f;
		this.targetLength = 0.0f;
		this.tutorialText = string.Empty;
	}
	
	/// <summary>
	/// The action stays unknown, so this step carries text only.
	/// </summary>
	public TutorialObject( string text )
	{
		this.action = TypeDefine.eTUTORIALACTION.eTUTORIALACTION_UNKNOWN;
		this.targetRotation = 0.0f;
		this.targetLength = 0.0f;
		this.tutorialText = text;
	}

	public TutorialObject( TypeDefine.eTUTORIALACTION action, string text )
	{
		this.action = action;
		this.targetRotation = 0.0f;
		this.targetLength = 0.0f;
		this.tutorialText = text;
	}
	
	public TutorialObject( TypeDefine.eTUTORIALACTION action )
	{
		this.action = action;
		this.targetRotation = 0.0f;
		this.targetLength = 0.0f;
		this.tutorialText = string.Empty;
	}
	
	/// <summary>
	/// This is the only constructor that sets both targets and the wanted direction together.
	/// </summary>
	public TutorialObject( TypeDefine.eTUTORIALACTION action, float rotation, float length, string text, TypeDefine.eDIRECTION edir )
	{
		this.wantedDirection = edir;
		this.action = action;
		this.targetRotation = rotation;
		this.targetLength = length;
		this.tutorialText = text;
	}
}
