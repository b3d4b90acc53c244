/*
 * Serves as a lazily created global component that owns the game's managers and most PlayerPrefs
 * state. Instance creates a persistent GLOBAL_GAME_MANAGER object on first access. Its Start then
 * builds the Facebook, world, shop and energy managers and restores the saved world ID. Update
 * drives the ad-check timer and a single Facebook score upload. It also ticks the energy and shop
 * managers and runs the delayed promo popup. World navigation works on the sorted, duplicate-free
 * world ID list from GetWorldNumbers, whose BinarySearch lookups depend on that sort. Ads go
 * through Unity Ads, and a finished rewarded ad grants one hint through the shop manager.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

/*<summary>
 * 
 * singleton class that is basically the entry point for the actual game knwing about all other components.
 * handles basically all iteractions with prefs
 *
 */
public class GameManager : MonoBehaviour {


    /// <summary>
    /// Set when an ad starts and cleared in the ad result callback.
    /// </summary>
    private bool bAdShowing = false;
    private bool showUnityAds = true;

    private ShopManager shopManager;
    
    
    /// <summary>
    /// Cached ad readiness, re-queried at most once every fAdDelay seconds. fAdCounter is advanced
    /// in Update.
    /// </summary>
    bool bUnityAdReady = false;
    float fAdDelay = 3f;
    float fAdCounter = 0.0f;

    public EnergyManager GetEnergyManager()
    {
        return energyManager;
    }

    public ShopManager GetShopManager()
    {
        return shopManager;
    }

    /// <summary>
    /// Between checks the cached flag is returned. For example, a call 1.2 s after the last check
    /// returns the cache, while a call at 3.1 s resets the counter and asks Unity Ads again.
    /// </summary>
    public bool IsAdReady()
    {
        if (fAdCounter < fAdDelay) {
            return bUnityAdReady;
        }

        fAdCounter = 0f;

        if (showUnityAds)
        {
            bUnityAdReady = false;
            if (UnityEngine.Advertisements.Advertisement.IsReady()) {
                bUnityAdReady = true;
            }
        }

        return bUnityAdReady;
    }


	public void ShowMaxAmountReached(){
		OpenErrorDialog("Item max amount reached!", null);
	}
    public void ShowStuckError(){
        OpenErrorDialog("You are stuck! Restart to continue.", null);
    }

    public void ShowGameComplete(){
        OpenErrorDialog("Congratulations!\nYou have completed all levels", null);

        CompleteGame();
    }

    /// <summary>
    /// Plays the alert sound, then hands the text and callback to the first object named
    /// ErrorPopup. The search stops at that name match even if it has no PopupLogic.
    /// </summary>
    void OpenErrorDialog(string s, System.Action confirmFunc)
    {
        AudioManager.Instance.PlaySound(AudioManager.eGAME_SOUND.GAME_SOUND_ALERT);
        GameObject[] arrObj = (GameObject[])(GameObject.FindObjectsOfType(typeof(GameObject))) ;
        foreach(GameObject go in arrObj){
            if(go.name.Equals("ErrorPopup")){
                PopupLogic popup = go.GetComponent<PopupLogic>();
                if(popup != null){
                    popup.OpenErrorDialog(s,confirmFunc);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Counts consecutive restarts. An ad is forced once the counter exceeds the limit, which
    /// starts at 4, so the first forced ad comes on the fifth reset.
    /// </summary>
    int iResetCounter = 0;
    int iResetCounterLimit = 4;
    /// <summary>
    /// A non-reset entry clears the counter. If the limit is exceeded but no ad is ready, the
    /// counter keeps growing and the ad is tried on the next reset.
    /// </summary>
    public void OpenGameScene(bool bReset)
    {
        

        if (bReset) {
            iResetCounter++;

            if (iResetCounter > iResetCounterLimit && IsAdReady())
            {
                AnalyticsLogic.NewDesignEvent("ResetCountExceededAd");
                ShowAd(false);
                iResetCounter = 0;
                System.Random rand = new System.Random();
                // Next(3, 7) excludes its upper bound, so the new limit is 3 to 6.
                iResetCounterLimit = rand.Next(3, 7);
            }

        } else {
            iResetCounter = 0;
        }
        
        Debug.Log("RESET COUNTER " + iResetCounter);
        SetCurrentState(TypeDefine.eCURRENTSTATE.eCURRENTSTATE_GAME);
        Application.LoadLevel("TiltGame");
    }
    /// <summary>
    /// Calls OnShopPressed on every ShopButtonLogic in the scene.
    /// </summary>
    public void OutOfEnergy(){
        ShopButtonLogic[] arrScript = (ShopButtonLogic[])(FindObjectsOfType(typeof(ShopButtonLogic))) ;
        foreach(ShopButtonLogic sbl in arrScript){
            if(sbl != null){
                sbl.OnShopPressed();
            }
        }

    }
    public void ShowNoAd()
    {
        OpenErrorDialog("No ads to show right now. Please try again later!", null);
    }
    
    public bool IsAdShowing(){
        if (showUnityAds && UnityEngine.Advertisements.Advertisement.isShowing) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only bReward matters here. It adds one hint to the shop manager, animates it on a shop
    /// button if one exists, and logs an analytics event.
    /// </summary>
    public void GiveReward(bool ad_was_shown, bool bReward, string adSource)
    {
        Debug.Log("XXX: ad ended " + ad_was_shown.ToString() + " " + bReward.ToString());

        if (bReward)
        {
            if (shopManager != null)
            {
                shopManager.onGiveHint(1);
            }
            ShopButtonLogic sbl = FindObjectOfType<ShopButtonLogic>();
            if (sbl != null)
            {
                sbl.AnimateAddHint(1);
            }
            AnalyticsLogic.NewDesignEvent("RewardHint");
        }
    }

    /// <summary>
    /// Does nothing when no ad is ready. Only a Finished result passes the caller's reward flag on;
    /// skipped or failed ads always report no reward.
    /// </summary>
    public void ShowAd(bool bReward)
    {
        if (showUnityAds && UnityEngine.Advertisements.Advertisement.IsReady())
        {
            Debug.Log("XXX: UnityAds video play");
            bAdShowing = true;
            UnityEngine.Advertisements.ShowOptions options = new UnityEngine.Advertisements.ShowOptions();
            options.resultCallback = (UnityEngine.Advertisements.ShowResult result) =>
            {
                Debug.Log(result.ToString());
                if (result == UnityEngine.Advertisements.ShowResult.Finished)
                {
                    GiveReward(true, bReward, "unityads");
                }
                else
                {
                    GiveReward(false, false, "unityads");
                }
                bAdShowing = false;
            };
            UnityEngine.Advertisements.Advertisement.Show(null, options);
            AnalyticsLogic.NewDesignEvent("StartUnityAd");
        }
    }


    int currentWorldID = -1;
    LevelDef currentMapDef;
    MapObject currentMap;
    public const int WorldMapSizeX = 6;
    public const int WorldMapSizeY = 6;
    

    private TypeDefine.eWORLDTHEME gameTheme;
    public TypeDefine.eWORLDTHEME GameTheme{
        get { return gameTheme;}
        set { gameTheme = value;}
    }

    EnergyManager energyManager;

    WorldManager wmanager;

    FacebookLogic fbLogic;

    public FacebookLogic FbLogic { get { return fbLogic; } }

    JSONArray lastProgress;

    public JSONArray LastProgress
    {
        get { return lastProgress; }
        set { lastProgress = value; }
    }

    bool bFacebookScoresUpdated = false;

    TypeDefine.eCURRENTSTATE eCurrentState;

    public TypeDefine.eCURRENTSTATE GetCurrentState(){
        return eCurrentState;
    }

    public void SetCurrentState(TypeDefine.eCURRENTSTATE eState){
        eCurrentState = eState;
    }

    bool bShowEditorUI = false;

    public bool BShowEditorUI
    {
        get { return bShowEditorUI; }
        set { bShowEditorUI = value; }
    }

    /// <summary>
    /// Top entries for display: at most five scores plus the player's own entry and 1-based rank.
    /// </summary>
    public class HighScoreData
    {
        public List<FacebookPlayerObject> arrHighscores;
        public FacebookPlayerObject ownEntry;
        public int iOwnPosition;

        public HighScoreData()
        {
            arrHighscores = new List<FacebookPlayerObject>();
            ownEntry = null;
            iOwnPosition = 1;
        }
    }

    HighScoreData latestHighScores;

    /// <summary>
    /// Changes the caller's list, removing every other player whose score is zero, then fills
    /// latestHighScores from what remains in its existing order.
    /// </summary>
    public void OnFacebookScores(List<FacebookPlayerObject> scoreList)
    {
        if(latestHighScores == null){
            latestHighScores = new HighScoreData();
        }
        latestHighScores.arrHighscores.Clear();
        latestHighScores.iOwnPosition = 1;

        string ownID = FacebookLogic.GetOwnFBID();
        for (int i = 0; i < scoreList.Count; i++)
        {
            FacebookPlayerObject curObj = scoreList[i];
            if (!ownID.Equals(curObj.strID))
            {
                if (curObj.iScore == 0)
                {
                    // Stepping i back re-checks the element that shifted into this slot. For
                    // example, with zero scores at indices 2 and 3, both are removed.
                    scoreList.RemoveAt(i);
                    i--;
                    continue;
                }
            }
        }

        for (int i = 0; i < scoreList.Count; i++)
        {
            FacebookPlayerObject curObj = scoreList[i];
            if (ownID.Equals(curObj.strID))
            {
                latestHighScores.ownEntry = curObj;
                // The rank is the 1-based position in the filtered list; an own entry at index 2
                // gives rank 3. The own entry is also added to the five displayed entries if it
                // falls within the first five.
                latestHighScores.iOwnPosition = i + 1;
            }
            if (latestHighScores.arrHighscores.Count < 5)
            {
                latestHighScores.arrHighscores.Add(curObj);
            }
        }
    }

    public HighScoreData GetHighScores()
    {
        return latestHighScores;
    }


    /// <summary>
    /// Setting a definition also resolves its map by string ID through wmanager, so it needs Start
    /// to have run. Setting null leaves currentMap as it was.
    /// </summary>
    public LevelDef CurrentMapDef
    {
        set
        {
            currentMapDef = value;
            if (currentMapDef != null)
            {
                currentMap = wmanager.GetMap(currentMapDef.StringId);
            }
        }

        get { return currentMapDef; }
    }

    public MapObject CurrentMap
    {
        set
        {
            currentMap = value;
        }

        get { return currentMap; }
    }

    public WorldManager Wmanager
    {
        get { return wmanager; }
    }

    /// <summary>
    /// Unlike direct writes to the field, this setter also persists the ID and refreshes the theme.
    /// </summary>
    public int CurrentWorldID
    {
        get
        {
            return currentWorldID;
        }
        set
        {
            currentWorldID = value;
            SaveCurrentWorld();
            UpdateCurrentWorldTheme();
        }
    }

    /// <summary>
    /// Collects each world ID once and bubble-sorts the list ascending; the callers' BinarySearch
    /// calls need the sorted order. For example, IDs 3, 1, 3, 2 become 3, 1, 2 and then 1, 2, 3.
    /// </summary>
    List<int> GetWorldNumbers(){

        List<int> arrWorldIDs = new List<int>();

        foreach(WorldObject wo in wmanager.ArrWorlds){
            if(!arrWorldIDs.Contains(wo.WorldID)){
                arrWorldIDs.Add(wo.WorldID);
            }
        }

        //sort ids
        bool bSwitch = true;
        while(bSwitch == true){
            bSwitch = false;
            for(int i=0;i<arrWorldIDs.Count;i++){
                int iLast = arrWorldIDs[i];
                if(i<arrWorldIDs.Count-1){
                    {
                        int iCur = arrWorldIDs[i+1];
                        if(iLast > iCur){
                            arrWorldIDs[i] = iCur;
                            arrWorldIDs[i+1] = iLast;
                            bSwitch = true;
                        }
                    }
                }
            }

        }

        return arrWorldIDs;

    }

    void UpdateCurrentWorldTheme(){
        gameTheme = getWorldTheme(currentWorldID);
    }

    /// <summary>
    /// Worlds 1 to 20 map to their own theme. Any other ID, including the unset value -1, gets the
    /// default theme.
    /// </summary>
    public TypeDefine.eWORLDTHEME getWorldTheme(int worldID){
        TypeDefine.eWORLDTHEME newTheme;
        switch (worldID)
        {
            case 1: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME1; break;
            case 2: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME2; break;
            case 3: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME3; break;
            case 4: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME4; break;
            case 5: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME5; break;
            case 6: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME6; break;
            case 7: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME7; break;
            case 8: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME8; break;
            case 9: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME9; break;
            case 10: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME10; break;
            case 11: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME11; break;
            case 12: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME12; break;
            case 13: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME13; break;
            case 14: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME14; break;
            case 15: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME15; break;
            case 16: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME16; break;
            case 17: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME17; break;
            case 18: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME18; break;
            case 19: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME19; break;
            case 20: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME20; break;
            default: newTheme = TypeDefine.eWORLDTHEME.eWORLDTHEME_DEFAULT; break;
        }
        return newTheme;
    }

    public void SaveCurrentWorld()
    {
        PlayerPrefs.SetInt("WorldProgress", currentWorldID);
        PlayerPrefs.Save();
        Debug.Log("Saved" + currentWorldID);
    }
    
    public void LoadCurrentWorld()
    {
        // -1 means no world saved yet.
        currentWorldID = PlayerPrefs.GetInt("WorldProgress", -1);
        UpdateCurrentWorldTheme();
        Debug.Log("Loaded" + currentWorldID);
    }

    

    /// <summary>
    /// Sets the lowest world ID and its theme without saving it. It does nothing when no worlds
    /// exist.
    /// </summary>
    public void GoToFirstWorld()
    {
        {

            List<int> arrWorldIDs = GetWorldNumbers();

            if(arrWorldIDs.Count > 0){
                currentWorldID = arrWorldIDs[0];
                UpdateCurrentWorldTheme();
                Debug.Log("Went to first" + currentWorldID);
            }
        }
    }

    /// <summary>
    /// With worlds 1, 2 and 5, current world 2 becomes 5. World 5 stays at 5 because it is the
    /// last. An unknown ID such as 9 jumps to the last world, 5.
    /// </summary>
    public void SetNextWorld(bool bSkipSave = false)
    {
        List<int> arrWorldIDs = GetWorldNumbers();
        

        //worlds not present in save should default to last world
        if(!arrWorldIDs.Contains(currentWorldID)){
            if(arrWorldIDs.Count > 0){
                currentWorldID = arrWorldIDs[arrWorldIDs.Count - 1];
            }
        }else{
            int index = arrWorldIDs.BinarySearch(currentWorldID);

            if(arrWorldIDs.Count > (index + 1)){
                currentWorldID = arrWorldIDs[index + 1];
            }
        }
        UpdateCurrentWorldTheme();
        
        if(!bSkipSave){
            SaveCurrentWorld();
        }
    }

    /// <summary>
    /// Mirrors SetNextWorld downward. An unknown ID goes to the first world, and the first world
    /// stays where it is; the result is always saved.
    /// </summary>
    public void SetPreviousWorld()
    {
        List<int> arrWorldIDs = GetWorldNumbers();

        //worlds not present in save should default to first world
        if(!arrWorldIDs.Contains(currentWorldID)){
            if(arrWorldIDs.Count > 0){
                currentWorldID = arrWorldIDs[0];
            }
        }else{
            int index = arrWorldIDs.BinarySearch(currentWorldID);

            if((index - 1) >= 0 ){
                currentWorldID = arrWorldIDs[index - 1];
            }
        }
        UpdateCurrentWorldTheme();

        SaveCurrentWorld();
    }


    /// <summary>
    /// The shop manager must exist before onSoomlaInitializedCallback runs, or the first-start
    /// hints and item data are skipped.
    /// </summary>
    public void Start()
    {
        fbLogic = gameObject.AddComponent<FacebookLogic>();
        DontDestroyOnLoad(fbLogic);
        wmanager = new WorldManager();
        shopManager = new ShopManager();
        onSoomlaInitializedCallback();
        LoadCurrentWorld();

        latestHighScores = new HighScoreData();

        CompletionLogic.UpdateTotalScore();
    }

    /// <summary>
    /// On the very first start, tracked by the FirstStart pref, it grants 10 hints once. It then
    /// refreshes item data and creates the energy manager if none exists.
    /// </summary>
    public void onSoomlaInitializedCallback(){
        if(shopManager != null){
            int iIsFirstStart = PlayerPrefs.GetInt("FirstStart", 0);
            if(iIsFirstStart == 0){
                shopManager.onGiveHint(10);
                PlayerPrefs.SetInt("FirstStart", 1);
            }
            shopManager.UpdateVirtualItemData();
        }
        if(energyManager == null){
            energyManager = new EnergyManager();
        }
    }





	[SerializeField]
	private static GameManager instance = null;

    public void ClearFacebookScores()
    {
        bFacebookScoresUpdated = false;
    }

    public void Update(){
        // Feeds the throttle checked by IsAdReady.
        fAdCounter += Time.deltaTime;

        // The total score is uploaded once after Facebook is logged in and initialised.
        // ClearFacebookScores re-arms it.
        if (fbLogic != null && FacebookLogic.IsFBLoggedIn() && fbLogic.IsFBInit() && !bFacebookScoresUpdated)
        {
            bFacebookScoresUpdated = true;
            int iScore = CompletionLogic.UpdateTotalScore().Get();
            fbLogic.SetScores(iScore);
        }

        if (energyManager != null)
        {
            energyManager.Update();
        }

        if (shopManager != null)
        {
            shopManager.Update();
        }

        // After PreparePromoPopup, Sony devices wait 0.8 s, then open the popup once and count the
        // showing in numTimesShown.
        if (prepareXperiaPromoPopup && isXperia() && !xperiaPopupShown)
        {
        AnalyticsLogic.NewDesignEvent("XperiaCheck");
            if (xperiaPopupDelay < 0.8f)
            {
                xperiaPopupDelay += Time.deltaTime;
            }
            else
            {
                OpenPromoPopup();
                xperiaPopupShown = true;
                int i = PlayerPrefs.GetInt("numTimesShown", 0);
                i++;
                PlayerPrefs.SetInt("numTimesShown", i);
            }
        }

        // Pressing the space key opens the promo popup directly.
        if (Input.GetKeyDown("space"))
        {
            Debug.Log("KEY PRESSED");
            OpenPromoPopup();
        }
    }

    static bool prepareXperiaPromoPopup = false;
    static bool xperiaPopupShown = false;
    static float xperiaPopupDelay = 0f;
    /// <summary>
    /// Arms the popup only while it has been shown fewer than two times. xperiaPopupShown is static
    /// and never cleared, so it opens at most once per run.
    /// </summary>
    public static void PreparePromoPopup()
    {
        int numCount = PlayerPrefs.GetInt("numTimesShown", 0);
        if (numCount < 2)
        {
            xperiaPopupDelay = 0f;
            prepareXperiaPromoPopup = true;
        }
    }

    public static void OpenPromoPopup()
    {
        // Loads and instantiates the Resources prefab only when no PromoPopupController already
        // exists. It gives the controller a reference to its own root object.
        if (FindObjectOfType<PromoPopupController>() == null)
        {
            GameObject popup = Instantiate(Resources.Load("PromoPopup", typeof(GameObject))) as GameObject;
            PromoPopupController c = popup.GetComponent<PromoPopupController>();
            if (c != null)
            {
                c.popup = popup;
            }
        }
    }

    public static void OpenAdHintPopup()
    {
        // Same pattern as OpenPromoPopup with the AdHint prefab, but the analytics event is sent
        // even when a popup is already open.
        AnalyticsLogic.NewDesignEvent("AdHint");
        if (FindObjectOfType<PromoPopupController>() == null)
        {
            GameObject popup = Instantiate(Resources.Load("AdHint", typeof(GameObject))) as GameObject;
            PromoPopupController c = popup.GetComponent<PromoPopupController>();
            if (c != null)
            {
                c.popup = popup;
            }
        }
    }

	// property
	public static  GameManager Instance
	{
		get
		{
            // The created object persists across scene loads. AddComponent runs this component's
            // own Start, which builds the managers.
            if (instance == null)
            {
				GameObject tStorer = new GameObject("GameManager");
				tStorer.name = "GLOBAL_GAME_MANAGER";
                DontDestroyOnLoad(tStorer);
                instance = tStorer.AddComponent<GameManager>();
            }
			return instance;
		}
		private set{ instance = value;}
	}

    bool gamePaused = false;

    public bool GamePaused
    {
        get { return gamePaused; }
        set { gamePaused = value; }
    }

	/// <summary>
	/// True only when every map of every world has progress data. With no world manager it returns
	/// false, and with no worlds it returns true.
	/// </summary>
	public bool CheckGameCompletion(){
		bool tAllLevelsComplete = true;
        if (wmanager == null)
        {
            return false;
        }
		foreach(WorldObject wo in wmanager.ArrWorlds)
		{
			foreach(MapObject mo in wo.ArrMaps)
			{
				ProgressData data = CompletionLogic.GetPlayerProgress(mo.MapID);
				if(data == null)
				{
					tAllLevelsComplete = false;
					break;
				}
			}
		}
		return tAllLevelsComplete;
	}

    public bool IsGameCompleted()
    {
        // Reads the stored flag written by CompleteGame rather than checking levels.
        int completionStatus = PlayerPrefs.GetInt("GameCompleted", 0);

        if (completionStatus == 0)
        {
            return false;
        }
        return true;
    }

    public void CompleteGame()
    {
        PlayerPrefs.SetInt("GameCompleted", 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Persists the energy sync point on quit, and in OnApplicationPause, so the timer continues
    /// across sessions.
    /// </summary>
    public void OnApplicationQuit()
    {
        if (energyManager != null)
        {
            energyManager.Save();
        }
        PlayerPrefs.Save();
    }

	public void OnApplicationPause()
	{
        if (energyManager != null)
        {
            energyManager.Save();
        }
		PlayerPrefs.Save();
    }

	/// <summary>
	/// Asks each object named ButtonGrid to rebuild its world list.
	/// </summary>
	public void ReloadWorldMap()
	{
		GameObject[] arrObj = (GameObject[])(FindObjectsOfType(typeof(GameObject))) ;
		foreach(GameObject go in arrObj){
			if(go.name.Equals("ButtonGrid")){
				ButtonGrid bg = go.GetComponent<ButtonGrid>();
				bg.ReloadWorlds();
			}
		}
	}

    public void MarkWorldUnlocked(WorldObject wo)
    {
        // The key's presence marks the world; IsWorldMarkedUnlocked checks only that the key
        // exists, not its value.
        string key = "WorldUnlock_" + wo.WorldID;
        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();
    }

    public bool IsWorldMarkedUnlocked(WorldObject wo)
    {
        string key = "WorldUnlock_" + wo.WorldID;
        return PlayerPrefs.HasKey(key);
    }


    /// <summary>
    /// Returns -1 when the current world is unknown or is the last one.
    /// </summary>
    public int GetNextWorldID()
    {
        int iWorldNumber = -1;
        List<int> arrWorldIDs = GetWorldNumbers();
        if (arrWorldIDs.Contains(currentWorldID))
        {
            int index = arrWorldIDs.BinarySearch(currentWorldID);

            if (arrWorldIDs.Count > (index + 1))
            {
                iWorldNumber = arrWorldIDs[index + 1];
            }
        }

        return iWorldNumber;
    }

    /// <summary>
    /// Returns true only on the call that first marks the next world. The unlock needs the star
    /// total to reach the requirement of that world's first map, and later calls return false.
    /// </summary>
    public bool UnlockNextWorld()
    {
        int iNextWorldID = GetNextWorldID();
        if (iNextWorldID != -1 && wmanager != null)
        {
            WorldObject nextWorld = wmanager.GetWorld(iNextWorldID);
            if (nextWorld.ArrMaps.Count > 0)
            {
                MapObject mo = nextWorld.ArrMaps[0];
                if (wmanager.ITotalStarAmount >= mo.StarAmountToUnlock)
                {
                    if (!IsWorldMarkedUnlocked(nextWorld))
                    {
                        Debug.Log("UNLOCK MARKER: Next world is not marked unlocked");
                        MarkWorldUnlocked(nextWorld);
                        return true;
                    }
                    Debug.Log("UNLOCK MARKER: Next world is already marked unlocked");
                }
                else
                {
                    Debug.Log("UNLOCK MARKER: Next world is locked");
                }
            }
        }
        else
        {
            Debug.Log("UNLOCK MARKER: Can't find next world to mark unlocked");
        }
        return false;
    }

    public bool isXperia()
    {
        // The Android Build fields are read once and cached; the device counts as Sony when the
        // manufacturer, upper-cased, equals SONY.
        if (!xperiaCheckDone)
        {
            AndroidJavaObject build_class = new AndroidJavaObject("android.os.Build");
            string model = build_class.GetStatic<string>("MODEL");
            string manufacturer = build_class.GetStatic<string>("MANUFACTURER");
            string device = build_class.GetStatic<string>("DEVICE");
            Debug.Log("XXX MODEL:" + model + "; manuf:" + manufacturer + "; device:" + device);

            xperiaCheckDone = true;
            isXperiaPhone = manufacturer.ToUpper() == "SONY";
        }
        return isXperiaPhone;
    }

    bool xperiaCheckDone = false;
	bool isXperiaPhone = false;

}
