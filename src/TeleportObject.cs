using UnityEngine;
/// <summary>
/// <c> Holds data about a teleporter object </c>
/// </summary>
public class TeleportObject : CoordinateObject
{

	//---------- private member variables ------------
	private TypeDefine.eDIRECTION eDirection;
	/// <summary>
	/// Target cell coordinates use the same grid as posX and posY; they start at 0 and must be set
	/// after construction.
	/// </summary>
	private int targetX;
	private int targetY;

	//-------------------------------------------

	public TeleportObject()
	{
		this.eDirection = TypeDefine.eDIRECTION.eDIRECTION_NONE;
		this.targetX = 0;
		this.targetY = 0;
	}

	public TeleportObject(CoordinateObject baseObject) 
	{
		this.eDirection = TypeDefine.eDIRECTION.eDIRECTION_NONE;
		this.targetX = 0;
		this.targetY = 0;
		this.posX = baseObject.posX;
		this.posY = baseObject.posY;
		this.position = baseObject.position;
		this.gameObject = baseObject.gameObject;
		this.type = baseObject.type;
		this.color = baseObject.color;
	}


	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> the direction of your teleporter </c>
	/// </summary>
	public TypeDefine.eDIRECTION EDirection
	{
		get { return this.eDirection; }
		set { this.eDirection = value; }
	}
	//-------------------------------------------

	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> the Y position that you where teleporter is going to send you to </c>
	/// </summary>
	public int TargetY
	{
		get { return this.targetY; }
		set { this.targetY = value; }
	}
	//-------------------------------------------
	//---------- Accessors/Modifiers ------------
	/// <summary>
	/// <c> the position on the X axis that you where teleporter is going to send you to </c>
	/// </summary>
	public int TargetX
	{
		get { return this.targetX; }
		set { this.targetX = value; }
	}
	//-------------------------------------------

	private ParticleSystem GetSystem(string systemName)
	{
		// Searches child particle systems by name on every call.
		Component[] allSystems = this.gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem system in allSystems)
			if (system.name == systemName)
				return system;
		
		// Returns null when no child system has that name, so callers must check before playing.
		return null;
	}
	
	public void PlayEnterAnimation()
	{
		// Only the enter effect plays a sound; the exit effect is silent.
		AudioManager.Instance.PlaySound(AudioManager.eGAME_SOUND.GAME_SOUND_TELEPORT_IN);
		ParticleSystem pt = this.GetSystem("TeleportEnter");
		if (pt != null)
			pt.Play();
	}
	
	/// <summary>
	/// Does nothing if no child system is named TeleportExit.
	/// </summary>
	public void PlayExitAnimation()
	{
		ParticleSystem pt = this.GetSystem("TeleportExit");
		if (pt != null)
			pt.Play();
	}
}
