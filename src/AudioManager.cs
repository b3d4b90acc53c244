/*
 * Plays the game's background music and its one-shot sound effects from one persistent object.
 * Music is never started directly: PlayAudio only records which prefab should play next. Update
 * then fades the current source out and PlayNext swaps in a new instance of that prefab. Sound
 * effects map an eGAME_SOUND value to one of the public clips and play it at the active listener's
 * position. The two mute flags gate the two paths separately. The static instance is set in Start,
 * so Instance returns null until that has run.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{

	/// <summary>
	/// Clips assigned in the inspector; PlaySound silently plays nothing for any enum value whose
	/// clip is left unassigned.
	/// </summary>
	public AudioClip sound_win;
	public AudioClip sound_lose;
	public AudioClip sound_swipe;
	public AudioClip sound_fall;
	public AudioClip sound_wrong_fall;
	public AudioClip sound_teleport_in;
        public AudioClip sound_fence_turn_on;
        public AudioClip sound_fence_on;
    public AudioClip sound_tutorial;
    public AudioClip sound_alert;
    public AudioClip sound_gift;
    public AudioClip sound_button;
    public AudioClip sound_player_open;

	static AudioManager instance;
	/// <summary>
	/// The looping source of the music prefab currently playing; it is destroyed and replaced each
	/// time PlayNext runs.
	/// </summary>
	AudioSource currentsource = null;


	/// <summary>
	/// Prefab queued to play on a coming frame; PlayNext clears it once it is instantiated.
	/// goLastSong keeps the most recent non-null request so it can be replayed.
	/// </summary>
	GameObject goNextSong = null;
	GameObject goLastSong = null;
	bool bFadeOut = false;
	bool bMusicMuted = false;
	bool bSoundMuted = false;

	public bool BMusicMuted{
		get { return bMusicMuted;}
		// Muting stops the current source but keeps any queued song. Unmuting re-queues the last
		// song with the last fade setting, so music resumes from the start of that song.
		set { 
			bMusicMuted = value;
			if(bMusicMuted){
				StopAudio();
			}else{
				PlayAudio(null,bFadeOut);
			}
		}
	}

	public bool BSoundMuted{
		get { return bSoundMuted;}
		set { bSoundMuted = value;}
	}

	void Awake ()
	{


	}
	void Start ()
	{
		instance = this;
        GameObject[] arrObj = (GameObject[])(GameObject.FindObjectsOfType(typeof(GameObject))) ;
        foreach(GameObject go in arrObj){
            if(go.name.Equals("GLOBAL_AUDIO_MANAGER")){
                DontDestroyOnLoad(go);
            }
        }
	}

	public void CheckAudio(){

		if(currentsource != null){
			Debug.Log("Not null");
		}else{
			Debug.Log("Audio null");
		}
	}

	/// <summary>
	/// Does nothing unless a song is queued. The old source object is destroyed before the new
	/// prefab is instantiated, so only one music source exists at a time.
	/// </summary>
	void PlayNext(){

		if(goNextSong != null){
			if(currentsource != null){
				currentsource.Stop();
				Destroy(currentsource.gameObject);
			}
			GameObject go = Instantiate(goNextSong) as GameObject;
			currentsource = go.GetComponent<AudioSource>();
			DontDestroyOnLoad(currentsource);
			currentsource.loop = true;
			currentsource.volume = 1.0f;
			goNextSong = null;
			currentsource.Play();
		}

	}
	
	// Update is called once per frame
	void Update ()
	{

		// While music is muted a queued song waits here instead of playing.
		if(goNextSong != null && !bMusicMuted){

			if(bFadeOut){
				if(currentsource != null){
					float volume = currentsource.volume;
					// Volume drops one unit per second, so a source at full volume 1.0 fades out
					// in about one second before the switch happens.
					volume -= Time.deltaTime * 1.0f;
					if(volume > 0.0f){
						currentsource.volume = volume;
					}else{
						PlayNext();
					}
				}else{
					PlayNext();
				}
			}else{
				PlayNext();
			}
		}

	}

	public void StopAudio(){
		if(currentsource != null){
			currentsource.Stop();
		}	
	}

	public bool IsPlaying(){
		if(currentsource != null){
			return currentsource.isPlaying;
		}else{
			return false;
		}
	}

	/// <summary>
	/// Passing null replays the last requested song. A fade is only requested when a source already
	/// exists to fade from; otherwise the switch happens at once.
	/// </summary>
	public void PlayAudio(GameObject source, bool FadeOut){
		if(source != null){
			goLastSong = source;
		}
		goNextSong = source;
		if(source == null && goLastSong != null){
			goNextSong = goLastSong;
		}
		bFadeOut = FadeOut;
		if(currentsource == null){
			bFadeOut = false;
		}

	}

	public static AudioManager Instance{
		get{

            // Each access marks the object named GLOBAL_AUDIO_MANAGER to survive scene loads
            // before returning the instance.
            GameObject[] arrObj = (GameObject[])(GameObject.FindObjectsOfType(typeof(GameObject))) ;
            foreach(GameObject go in arrObj){
                if(go.name.Equals("GLOBAL_AUDIO_MANAGER")){
                    DontDestroyOnLoad(go);
                }
            }
			return instance;
		}
		private set{ instance = value;}
	}
    public void PlayButtonSound(){
        PlaySound(eGAME_SOUND.GAME_SOUND_BUTTON);
    }
    public void PlaySound(eGAME_SOUND eSound){
        AudioClip audioClip = null;
        switch(eSound){
        case eGAME_SOUND.GAME_SOUND_LOSE:
            audioClip =  sound_lose;
            break;
        case eGAME_SOUND.GAME_SOUND_WIN:
            audioClip = sound_win;
            break;
        case eGAME_SOUND.GAME_SOUND_SWIPE:
            audioClip = sound_swipe;
            break;
        case eGAME_SOUND.GAME_SOUND_FALL:
            audioClip = sound_fall;
            break;
        case eGAME_SOUND.GAME_SOUND_WRONG_FALL:
            audioClip = sound_wrong_fall;
            break;
        case eGAME_SOUND.GAME_SOUND_TELEPORT_IN:
            audioClip = sound_teleport_in;
            break;
        case eGAME_SOUND.GAME_SOUND_FENCE_TURN_ON:
            audioClip = sound_fence_turn_on;
            break;
        case eGAME_SOUND.GAME_SOUND_FENCE_ON:
            audioClip = sound_fence_on;
            break;
        case eGAME_SOUND.GAME_SOUND_TUTORIAL:
            audioClip = sound_tutorial;
            break;
        case eGAME_SOUND.GAME_SOUND_ALERT:
            audioClip = sound_alert;
            break;
        case eGAME_SOUND.GAME_SOUND_GIFT:
            audioClip = sound_gift;
            break;
        case eGAME_SOUND.GAME_SOUND_BUTTON:
            audioClip = sound_button;
            break;
        case eGAME_SOUND.GAME_SOUND_PLAYER_OPEN:
            audioClip = sound_player_open;
            break;
        }
        // Effects are skipped when sound is muted. PlayClipAtPoint creates a temporary source at
        // the listener found in the scene, so the clip is heard at full position-based volume.
        if(audioClip != null && !bSoundMuted){
			AudioListener curLis = FindObjectOfType<AudioListener>();
			AudioSource.PlayClipAtPoint(audioClip, curLis.transform.position);
		}

    }

    public enum eGAME_SOUND {
        GAME_SOUND_LOSE,
        GAME_SOUND_WIN,
        GAME_SOUND_SWIPE,
        GAME_SOUND_FALL,
        GAME_SOUND_WRONG_FALL,
        GAME_SOUND_TELEPORT_IN,
        GAME_SOUND_FENCE_TURN_ON,
        GAME_SOUND_FENCE_ON,
        GAME_SOUND_TUTORIAL,
        GAME_SOUND_ALERT,
        GAME_SOUND_GIFT,
        GAME_SOUND_BUTTON,
        GAME_SOUND_PLAYER_OPEN
    }

    

}
