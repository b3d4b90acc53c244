/*
 * Fades between pages in two separate groups: the settings pages (settings, credits, terms,
 * contact) and the world map pages (high scores, own score, map view). A switch fades out the
 * other pages of its group one after another, then fades the target in. Each group keeps its
 * running coroutine in a field, so a new switch stops the previous one before starting. Settings
 * pages are deactivated once faded, while world map pages stay active and only stop blocking
 * raycasts. It also fills the score texts and scales in the try-again text after the fail
 * animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class PopupAnimations : MonoBehaviour {

	public GameObject settingsContent;
	public GameObject creditsContent;
	public GameObject tosContent;
	public GameObject contactContent;

	public GameObject HighscoreContent;
	public GameObject OwnScoreContent;
	public GameObject MapViewContent;
	public GameObject failedContent;


    public GameObject[] arrHighScoreEntries;
    public GameObject ownHighScoreEntry;

    /// <summary>
    /// Map whose level score SetOwnScore shows; set through SetMapData, and while it is null only
    /// the total score is written.
    /// </summary>
    private MapData mapData;

	/// <summary>
	/// Alpha change per second during fades; at 3 a page takes about a third of a second to fade
	/// fully.
	/// </summary>
	public float fFadeSpeed = 3;

	// The page switches running now; a new switch stops the one before it.
	Coroutine settingsSwitch;
	Coroutine worldMapSwitch;

	// Use this for initialization
	void Start () {


		// Start fades in the default page of each group whose object is assigned.
		if (settingsContent != null)
			settingsSwitch = StartCoroutine(SwitchPage(settingsContent));

		if (MapViewContent != null)
			worldMapSwitch = StartCoroutine(SwitchWorldMapPage(MapViewContent));

	}
	
	// Update is called once per frame
	void Update () {
	}

    public void SetMapData(MapData data)
    {
        this.mapData = data;
    }
	
	public void SwitchToCredits()
	{
		if (settingsSwitch != null)
			StopCoroutine(settingsSwitch);
		settingsSwitch = StartCoroutine(SwitchPage(creditsContent));
		AnalyticsLogic.NewDesignEvent("SettingsToCredits",-1);
	}
	
	public void SwitchToContact()
	{
		if (settingsSwitch != null)
			StopCoroutine(settingsSwitch);
		settingsSwitch = StartCoroutine(SwitchPage(contactContent));
		AnalyticsLogic.NewDesignEvent("SettingsToContact",-1);
	}
	
	public void SwitchToTos()
	{
		if (settingsSwitch != null)
			StopCoroutine(settingsSwitch);
		settingsSwitch = StartCoroutine(SwitchPage(tosContent));
		AnalyticsLogic.NewDesignEvent("SettingsToTos",-1);
	}
	
	public void SwitchToMain()
	{
		// Sets the Connect label to connect or disconnect from the Facebook login state before
		// fading back to the main settings page; only the first text named Connect is changed.
		Text[] arrTexts = GetComponentsInChildren<Text>();
		foreach (Text txt in arrTexts) {
			if (txt.name.Equals("Connect")) {
				if (FacebookLogic.IsFBLoggedIn()) {
					txt.text = "disconnect";
				} else {
					txt.text = "connect";
				}
				break;
			}
		}
		if (settingsSwitch != null)
			StopCoroutine(settingsSwitch);
		settingsSwitch = StartCoroutine(SwitchPage(settingsContent));
		AnalyticsLogic.NewDesignEvent("SettingsToMain",-1);
	}
	
	private List<GameObject> GetPages()
	{
		List<GameObject> arrPages = new List<GameObject>();
		arrPages.Add(creditsContent);
		arrPages.Add(contactContent);
		arrPages.Add(tosContent);
		arrPages.Add(settingsContent);
		return arrPages;
	}

	public void OnFailAnimationEnd()
	{
        AudioManager.Instance.PlaySound(AudioManager.eGAME_SOUND.GAME_SOUND_LOSE);
		StartCoroutine(ScaleTryAgain());
	}

	/// <summary>
	/// Scales the TryAgain text up from 0 with an ease-out curve over about a third of a second:
	/// fScale grows by 3 per second and the scale is sin(fScale * π / 2), so fScale 0.5 gives about
	/// 0.71.
	/// </summary>
	IEnumerator ScaleTryAgain()
	{
		float fScale = 0f;
		while (fScale < 1f) {
			fScale += Time.deltaTime * 3f;
			float fScaleAmount = Mathf.Sin(fScale / 2 * Mathf.PI);
			if (failedContent != null) {
				Text[] txt = failedContent.GetComponentsInChildren<Text>();
				foreach (Text t in txt) {
					if (t.name.Equals("TryAgain")) {
						Vector3 vScale = new Vector3(fScaleAmount,fScaleAmount,fScaleAmount);
						t.transform.localScale = vScale;
						break;
					}
				}
			}
			yield return null;
		}
		yield break;
	}
	
	
	/// <summary>
	/// Pages fade out one at a time, each waiting until its alpha reaches 0, so a page already at 0
	/// costs no frames; the target is then activated and faded in.
	/// </summary>
	IEnumerator SwitchPage(GameObject objToShow)
	{
		float time = 1.0f;
		
		List<GameObject> arrObj = GetPages();
		if (arrObj.Contains(objToShow)) {
			arrObj.Remove(objToShow);
		}
		
		foreach (GameObject go in arrObj) {
			CanvasGroup cg = go.GetComponent<CanvasGroup>();

			while(cg.alpha > 0)
			{
				cg.alpha -= Time.deltaTime * fFadeSpeed/time;
				yield return null;
			}
			go.SetActive(false);
		}
		
		
		objToShow.SetActive(true);
		
		CanvasGroup cog = objToShow.GetComponent<CanvasGroup>();
		while(cog.alpha < 1)
		{
			cog.alpha += Time.deltaTime * fFadeSpeed/time;
			yield return null;
		}
		
		// After the fade-in, any child RectTransform named Tos, Contact or Credits is reset to
		// scale 1.
		RectTransform[] arrRT = GetComponentsInChildren<RectTransform>();
		foreach (RectTransform rt in arrRT) {
			if (rt.name.Equals("Tos") || rt.name.Equals("Contact") || rt.name.Equals("Credits")) {
				rt.localScale = new Vector3(1,1,1);
			}
		}
	}
	
	public void SwitchToHighScores()
	{
		if (worldMapSwitch != null)
			StopCoroutine(worldMapSwitch);
		// Facebook-logged-in players get the high score page, others the own score page.
		if (FacebookLogic.IsFBLoggedIn()) {
			worldMapSwitch = StartCoroutine(SwitchWorldMapPage(HighscoreContent));
		} else {
			worldMapSwitch = StartCoroutine(SwitchWorldMapPage(OwnScoreContent));
		}
	}
	
	public void SwitchToMapView()
	{
		if (worldMapSwitch != null)
			StopCoroutine(worldMapSwitch);
		worldMapSwitch = StartCoroutine(SwitchWorldMapPage(MapViewContent));
	}
	
	
	private List<GameObject> GetWorldMapPages()
	{
		List<GameObject> arrPages = new List<GameObject>();
		arrPages.Add(HighscoreContent);
		arrPages.Add(OwnScoreContent);
		arrPages.Add(MapViewContent);
		return arrPages;
	}
	
	
	/// <summary>
	/// Unlike SwitchPage, hidden pages stay active and only stop blocking raycasts, so they no
	/// longer catch clicks. The target's texts are filled before its fade-in starts, and it blocks
	/// raycasts again from the first frame of the fade.
	/// </summary>
	IEnumerator SwitchWorldMapPage(GameObject objToShow)
	{
		float time = 1.0f;
		
		List<GameObject> arrObj = GetWorldMapPages();
		if (arrObj.Contains(objToShow)) {
			arrObj.Remove(objToShow);
		}
		
		foreach (GameObject go in arrObj) {
			CanvasGroup cg = go.GetComponent<CanvasGroup>();
			while(cg.alpha > 0)
			{
				cg.alpha -= Time.deltaTime * fFadeSpeed/time;
				yield return null;
			}
            cg.blocksRaycasts = false;
		}
		
		
		objToShow.SetActive(true);

        if (objToShow == this.OwnScoreContent)
        {
            SetOwnScore();
        }
        if (objToShow == this.HighscoreContent)
        {
            SetHighScores();
        }

		CanvasGroup cog = objToShow.GetComponent<CanvasGroup>();
        cog.blocksRaycasts = true;
		while(cog.alpha < 1)
		{
			cog.alpha += Time.deltaTime * fFadeSpeed/time;
			yield return null;
		}
		
	}

    /// <summary>
    /// Fills at most five entries in list order, ignoring any beyond that, and returns without
    /// changes when no high scores are available. The own row shows YOU, then either its position
    /// or - when the player has no entry, and either its score or the total from UpdateTotalScore.
    /// </summary>
    public void SetHighScores()
    {
        GameManager g = GameManager.Instance;
        GameManager.HighScoreData highscores = g.GetHighScores();
        if (highscores == null)
        {
            return;
        }

        for (int i = 0; i < highscores.arrHighscores.Count; i++)
        {
            if (i < 5)
            {
                FacebookPlayerObject player = highscores.arrHighscores[i];
                arrHighScoreEntries[i].SetActive(true);
                Text[] arrInTexts = arrHighScoreEntries[i].GetComponentsInChildren<Text>();
                foreach (Text txt in arrInTexts)
                {
                    if (txt.name.Equals("EntryName"))
                    {
                        txt.text = player.strName;
                    }
                    if (txt.name.Equals("EntryScore"))
                    {
                        txt.text = string.Empty + player.iScore + " points";
                    }
                }
            }
        }

        Text[] arrInTextsOwn = ownHighScoreEntry.GetComponentsInChildren<Text>();
        foreach (Text txt in arrInTextsOwn)
        {
            if (txt.name.Equals("EntryName"))
            {
                txt.text = "YOU";
            }
            if (txt.name.Equals("EntryPosition"))
            {
                if (highscores.ownEntry != null)
                {
                    txt.text = string.Empty + highscores.iOwnPosition;
                }
                else
                {
                    txt.text = "-";
                }
            }
            if (txt.name.Equals("EntryScore"))
            {
                if (highscores.ownEntry != null)
                {
                    txt.text = string.Empty + highscores.ownEntry.iScore + " points";
                }
                else
                {
                    txt.text = string.Empty + CompletionLogic.UpdateTotalScore().Get() + " points";
                }
            }
        }

    }

    /// <summary>
    /// Writes the total score first, so it is updated even without map data; the level score is 0
    /// when the map has no progress record and goes into both the shadow and the main text.
    /// </summary>
    public void SetOwnScore()
    {
        SetTotalScore();

        if (mapData == null)
        {
            return;
        }

        ProgressData prog = CompletionLogic.GetPlayerProgress(mapData.mapID);
        int score = 0;
        if (prog != null)
        {
            score = prog.score;
        }

        Text[] arrUpdSc = this.GetComponentsInChildren<Text>();
        foreach (Text t in arrUpdSc)
        {
            if (t.name.Equals("LevelScoreShadow"))
            {
                t.text = score.ToString();
            }
            if (t.name.Equals("LevelScoreAmount"))
            {
                t.text = score.ToString();
            }

        }
    }

    /// <summary>
    /// Reads the total once and writes it to both texts, found by the names TotalScoreShadow and
    /// TotalScoreAmount.
    /// </summary>
    public void SetTotalScore()
    {
        CryptedInt iTotal = CompletionLogic.GetTotalScore();
        Text[] arrUpdSc = this.GetComponentsInChildren<Text>();
        foreach (Text t in arrUpdSc)
        {
            if (t.name.Equals("TotalScoreShadow"))
            {
                t.text = iTotal.Get().ToString();
            }
            if (t.name.Equals("TotalScoreAmount"))
            {
                t.text = iTotal.Get().ToString();
            }

        }
    }


}
