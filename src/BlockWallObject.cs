using UnityEngine;

//----------------------------------------------------------------------------
/// <summary>
/// <c> Stores data about an object blocking the path of the CoordinateObject </c>
/// </summary>
public class BlockWallObject : CoordinateObject {

	//---------- private member variables ------------
	private TypeDefine.eDIRECTION eDirection; // <c>global position</c> the direction that this wall is pointing in, indicates the side of the block that this particular wall is on
	private TypeDefine.eSTATE eState; // <c> the current state, is this wall actively blocking movement </c>
	//--------------------------------------------------
	
	
	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> the direction of this wall </c>
	/// </summary>
	public TypeDefine.eDIRECTION EDirection
	{
		get { return this.eDirection; }
		set { this.eDirection = value; }
	}
	//-------------------------------------------
	
	
	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> the current state of this wall </c>
	/// </summary>
	public TypeDefine.eSTATE EState
	{
		get { return this.eState; }
		set { this.eState = value; }
	}
	//-------------------------------------------
	
	

	public BlockWallObject() {
		// A new wall starts out blocking movement.
		this.eState = TypeDefine.eSTATE.eSTATE_ACTIVE;
		this.eDirection = TypeDefine.eDIRECTION.eDIRECTION_NONE;
	}

	/// <summary>
	/// Copies the cell fields from a plain CoordinateObject; the normals are not copied and keep
	/// the base constructor's up vector.
	/// </summary>
	public BlockWallObject( CoordinateObject baseObject ) {
		this.eState = TypeDefine.eSTATE.eSTATE_ACTIVE;
		this.eDirection = TypeDefine.eDIRECTION.eDIRECTION_NONE;
		
		this.posX		= baseObject.posX;
		this.posY		= baseObject.posY;
		this.position	= baseObject.position;
		this.gameObject	= baseObject.gameObject;
		this.type		= baseObject.type;
		this.color		= baseObject.color;
	}
	
	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// <c> Do an animation opening/closing the wall </c>
	/// </summary>
	public void AnimateCloseWall() {

		// The sound only plays while the game is in the game state, so walls closed during level
		// setup stay silent.
		if (GameManager.Instance.GetCurrentState() == TypeDefine.eCURRENTSTATE.eCURRENTSTATE_GAME)
		{
			AudioManager.Instance.PlaySound( AudioManager.eGAME_SOUND.GAME_SOUND_FENCE_TURN_ON );
		}

		// Stopping the child particle systems is the visual cue that the wall no longer blocks
		// movement.
		foreach ( ParticleSystem system in this.gameObject.GetComponentsInChildren<ParticleSystem>() ) {
			system.Stop();
		}
		
		foreach ( Animator anim in this.gameObject.GetComponentsInChildren<Animator>() ) {
			// Only animators whose object is named exactly SearchLights are restarted; renaming
			// that child silently drops the animation.
			if (anim.name.Equals("SearchLights")) {
				// Layer -1 with normalized time 0 restarts the clip from the beginning on the
				// first layer that holds it.
				anim.Play("SearchLightAnimation", (-1), 0.0f );
			}
		}
	}

	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// <c> Do an animation opening/closing the wall </c>
	/// </summary>
	public void AnimateOpenWall() {
		// Unlike closing, this sound plays in every game state.
		AudioManager.Instance.PlaySound( AudioManager.eGAME_SOUND.GAME_SOUND_FENCE_TURN_ON );
		// Playing the child particle systems shows the wall is blocking again.
		foreach ( ParticleSystem system in this.gameObject.GetComponentsInChildren<ParticleSystem>() ) {
			system.Play();
		}
		
		foreach ( Animator anim in this.gameObject.GetComponentsInChildren<Animator>() ) {
			if (anim.name.Equals("SearchLights")) {
				anim.Play("SearchLightAnimation", -1 , 0.0f );
			}
		}
	}
	/// <summary>
	/// <c> make sure that this wall is active </c>
	/// </summary>
	public void SetWallActive() {
		this.eState = TypeDefine.eSTATE.eSTATE_ACTIVE;
	}
	/// <summary>
	/// <c> mark this wall as open, meaning not active </c>
	/// </summary>
	public void SetWallInactive() {
		this.eState = TypeDefine.eSTATE.eSTATE_INACTIVE;
	}
}
