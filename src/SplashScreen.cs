/*
 * Runs a timed splash sequence. Start restores the mute settings, initializes progress and enters
 * fade-in. Each frame, Update advances a counter, and once the counter reaches the current state's
 * duration NextState moves from fade-in to show to fade-out. Entering show warms shaders and loads
 * level data. UpdateImage sets the alpha of the child images from the counter's progress. After
 * fade-out, objects whose names are not in a keep list are destroyed and the main menu is
 * instantiated.
 */
using UnityEngine;
/// <summary>
/// <c> Load the necesarry stuff then try to go into the main menu </c>
/// </summary>
public class SplashScreen : MonoBehaviour {


	private enum eSPLASH_STATE
	{
		eSPLASH_INVALID = 0,
		eSPLASH_FADE_IN,
		eSPLASH_SHOW,
		eSPLASH_FADE_OUT
	}

	public GameObject mainMenu;
	public string appADID = "YOUR_AD_APP_ID";
	private float      fFade;
	private eSPLASH_STATE eState;
	private float      fCounter;
	private bool bLevelsLoaded = false;
	private float       fStateTime = 1.0f;

	void Awake()
	{
		Application.targetFrameRate = 30;
	}
	void Start () 
	{
		// ALWAYS make sure this exists
		GameManager game = GameManager.Instance;
		SetState( eSPLASH_STATE.eSPLASH_FADE_IN );

		AudioManager audio = AudioManager.Instance;
		// Retrieves the "MusicOn" key/value pair;
		int iMusicOn = PlayerPrefs.GetInt("MusicOn");
		int iSoundOn = PlayerPrefs.GetInt("SoundOn");
		
		// A stored 1 means muted. A missing key reads as 0, so both settings default to unmuted.
		if(iMusicOn == 1)
		{
			audio.BMusicMuted = true;
		}
		else
		{
			audio.BMusicMuted = false;
		}
		
		if(iSoundOn == 1)
		{
			audio.BSoundMuted = true;
		}
		else
		{
			audio.BSoundMuted = false;
		}


		CompletionLogic.InitProgress();
	}

	private void SetState(eSPLASH_STATE state)
	{
		// Resetting the counter makes each state's duration count from entry, and drops any
		// overshoot from the previous state.
		fCounter = 0.0f;
		switch( state ) 
		{
		case eSPLASH_STATE.eSPLASH_FADE_IN:
			fStateTime = 0.5f;
			break;
		case eSPLASH_STATE.eSPLASH_SHOW:
			Shader.WarmupAllShaders(); // pre compile all the shaders so not to lag during gameplay
			// The flag stops InitLevels from running a second time if show is entered again.
			if (bLevelsLoaded == false)
			{
				bLevelsLoaded = true;
				InitLevels();
			}
			fStateTime = 3.0f;
			break;
		case eSPLASH_STATE.eSPLASH_FADE_OUT:
			fStateTime = 0.5f;
			break;
		}
		this.eState = state;
	}

	private void NextState()
	{
		switch( eState ) 
		{
		case eSPLASH_STATE.eSPLASH_FADE_IN:
			SetState( eSPLASH_STATE.eSPLASH_SHOW );
			break;
		case eSPLASH_STATE.eSPLASH_SHOW:
			SetState( eSPLASH_STATE.eSPLASH_FADE_OUT );
			break;
		case eSPLASH_STATE.eSPLASH_FADE_OUT:
			GameObject[] arrGameObject = (GameObject[]) GameObject.FindObjectsOfType( typeof(GameObject) );

			foreach (GameObject o in arrGameObject)
			{
				// Objects with these names survive the switch to the main menu.
				if (!o.name.Equals("GLOBAL_GAME_MANAGER") && !o.name.Equals("GLOBAL_AUDIO_MANAGER")&& !o.name.Equals("UnityFacebookSDKPlugin") && !o.name.Equals("AdColony") && !o.name.Equals("GAv4") && !o.name.Equals("GameAnalytics")&& !o.name.Equals("StoreEvents")&& !o.name.Equals("CoreEvents"))
				{
					Debug.Log("XXX destroying " + o.name);
					Destroy(o);
				}
			}
			Instantiate( mainMenu );
			break;
		}
	}
	
	private void UpdateImage()
	{
		// With a 0.5s fade-in, 0.25s in gives fFade 0.5 and alpha 0.5. Show forces alpha 0. In
		// fade-out, 0.25s in gives fFade 0.5 and alpha 0.5 again.
		fFade = fCounter / fStateTime;
		fFade = Mathf.Clamp( fFade, 0.0f, 1.0f );
		
		if( eState == eSPLASH_STATE.eSPLASH_SHOW )  fFade      = 1.0f;
		if( eState == eSPLASH_STATE.eSPLASH_FADE_OUT )  fFade = 1.0f - fFade;
			
		foreach ( UnityEngine.UI.Image image in GetComponentsInChildren<UnityEngine.UI.Image>() ) {
			Color col = image.color;
			col.a = 1.0f - fFade;
			image.color = col;
		}
	}

	private void InitLevels()
	{
		GameDBDef [] mapData = JSONParserLogic.GetMapData();
		TextAsset asset = (TextAsset) Resources.Load("bestmoves");
		byte[] bestMoves = asset.bytes;
		LogicDB.UpdateLevels(mapData, bestMoves);
	}

	
	void Update () 
	{
		fCounter += Time.deltaTime;
		if ( fCounter >= fStateTime ) 
		{
			NextState();
		}

		UpdateImage();
	}
}
