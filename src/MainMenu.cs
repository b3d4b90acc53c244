/*
 * Runs the main menu scene: on start it sets the game state to main, shows the layout that matches
 * the Facebook login state, starts background music if none is playing, passes both buttons to
 * GridLogic.ChangeGameObjectColor, and, when a MeshCreator is assigned, moves, scales and builds
 * it with CreateFromWorldMap in the theme color. ShowFB and HideFB swap the same two layouts
 * directly, without checking the login state.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {

    public GameObject playButton;
    public GameObject menuButton;

	public GameObject nofbLayout;
	public GameObject fbLayout;
        
    public MeshCreator              meshCreator;

	public GameObject backgroundMusic;

	GameManager						gm;

    // Use this for initialization
    void Start () {
		gm = GameManager.Instance;
		gm.SetCurrentState (TypeDefine.eCURRENTSTATE.eCURRENTSTATE_MAIN);

		UpdateMenuFBStatus ();

		// Music starts only when an AudioManager exists and nothing is already playing, so coming
		// back to the menu does not restart the track.
		if (AudioManager.Instance != null) {
			if(!AudioManager.Instance.IsPlaying())
				AudioManager.Instance.PlayAudio (backgroundMusic, false);
		}



        GridLogic.ChangeGameObjectColor(playButton);
        GridLogic.ChangeGameObjectColor(menuButton);

        if (meshCreator != null)
        {
            meshCreator.Move(new Vector3(0, -1, 0));
            meshCreator.Scale(new Vector3(2,0,2));
            meshCreator.CreateFromWorldMap(null, true, GridLogic.GetThemeColor(GameManager.Instance.GameTheme));
        }
    }

	public void UpdateMenuFBStatus()
	{
		if (FacebookLogic.IsFBLoggedIn ()) {
			fbLayout.SetActive (true);
			nofbLayout.SetActive (false);
		} else {
			fbLayout.SetActive (false);
			nofbLayout.SetActive (true);
		}
	}
	public void ShowFB()
	{
		fbLayout.SetActive (false);
		nofbLayout.SetActive (true);
	}
	public void HideFB()
	{
		fbLayout.SetActive (true);
		nofbLayout.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
