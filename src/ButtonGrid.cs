/*
 * Builds the world map: one container per world, placed 1250 units apart under a shared parent.
 * Each container holds either a grid of map tile buttons or a locked panel, plus a floor mesh and,
 * for some worlds, an intro banner. Start steps through the worlds with GoToFirstWorld and
 * SetNextWorld, so the world-specific calls read whichever world CurrentWorldID names during that
 * pass. It then goes back to the first world and calls WorldMapController.MoveToNext once per
 * world before the player's. Only that world and its neighbours stay active, and the popup's star
 * and score texts are refreshed every frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ButtonGrid : MonoBehaviour {

    /// <summary>
    /// Every map button across all worlds, in creation order; a button's MapData.buttongridIndex is
    /// its position here, which AnimateButtonOpen, AnimateButtonClose and GetMapDataFromMapID rely
    /// on.
    /// </summary>
    private List<Button> arrButtons;

    public Button buttonPrefab;
    public Canvas menuCanvas;
    public Camera mCamera;
    public GameObject popupObject;

    public GameObject navigationObject;
    public GameObject shadowPrefab;

    public Sprite activePageSprite;
    public Sprite inactivePageSprite;

    public Sprite completedStarSprite;
    public Sprite notcompletedStarSprite;
    public MeshCreator meshCreator;

    public GameObject lockedPrefab;
    public GameObject introducingPrefab;
    public Sprite[] arrIntroducingSprites;

    public GameObject popupWorldUnlock;
    public GameObject promoWorldPrefab;

   
    /// <summary>
    /// One container per world, added in world order, so index i here is world index i as
    /// UpdateEnabledWorlds compares it.
    /// </summary>
    private List<GameObject> arrWorldContainers = new List<GameObject>();



    // Use this for initialization
    void Start () {

        arrButtons = new List<Button>();

        GameManager.Instance.LoadCurrentWorld();

		GameManager.Instance.GamePaused = false;

		GameManager.Instance.SetCurrentState(TypeDefine.eCURRENTSTATE.eCURRENTSTATE_WORLD);

        // Read before GoToFirstWorld moves CurrentWorldID, so it keeps the index of the world the
        // player was in; the loop after world creation uses it to move the view back there.
        int iWorldLevel = GameManager.Instance.Wmanager.GetWorldIndex(GameManager.Instance.CurrentWorldID);

        GameManager g = GameManager.Instance;
        g.GoToFirstWorld();

        // Horizontal gap between world containers: world i is shifted by 1250 * i, e.g. the third
        // world (i = 2) by 2500.
        float fXModifier = 1250;

        

        // Common parent of all world containers, handed to the shared MeshCreator as its
        // parentObject and to WorldMapController as its megaContainer.
        GameObject megaContainer = new GameObject();
        megaContainer.AddComponent<RectTransform>();
        megaContainer.name = "megacontainer";
        megaContainer.transform.SetParent(menuCanvas.transform,false);
        
        meshCreator.parentObject = megaContainer;
        this.GetComponent<WorldMapController>().megaContainer = megaContainer;

        Timer.Start("Create Worlds");

        int iIntroduceIndex = 0;
        int iXperiaIntroIndex = 0;
        // Each pass builds the container for the world CurrentWorldID names at that moment, then
        // SetNextWorld(true) advances it for the next pass.
        for (int i = 0; i < g.Wmanager.ArrWorlds.Count; i++)
        {
            GameObject worldContainer = new GameObject();
            worldContainer.AddComponent<RectTransform>();
            worldContainer.name = "World" + (i+1).ToString();

            
            int iTotal = g.Wmanager.ITotalStarAmount;



            // The lock test compares the player's total stars across all worlds with this world's
            // StarLimitAmount; below it the world shows the locked prefab with the required amount
            // instead of any buttons.
            int iStarLimitAmount = g.Wmanager.GetWorld(g.CurrentWorldID).StarLimitAmount;

            if (iTotal >= iStarLimitAmount)
            {
                CreateButtons(worldContainer);
            }
            else
            {
                // Parented to the canvas here as CreateButtons does for unlocked worlds; further
                // down it is moved under megaContainer either way.
                worldContainer.transform.SetParent(menuCanvas.transform, false);
                GameObject gloLock = (GameObject)Instantiate(lockedPrefab);            
                gloLock.transform.SetParent(worldContainer.transform, false);
                int iWorldNum = i + 1;

                Text[] arrLockedText = gloLock.GetComponentsInChildren<Text>();
                foreach (Text txt in arrLockedText) {
                    if (txt.name.Equals("StarUnlockAmount")) {
                        txt.text = string.Empty + iStarLimitAmount;
                    }
                }


            }

            // Each world gets its own MeshCreator with tracers off, moved down one unit and
            // flattened on y, filled in the theme colour.
            MeshCreator mc1 = worldContainer.AddComponent<MeshCreator>();
            mc1.BCreateTracers = false;
            mc1.parentObject = worldContainer;
            mc1.Move(new Vector3(0.0f, -1f, 0.0f));
            mc1.Scale(new Vector3(2f,0f,2f));
            mc1.CreateFillers(GridLogic.GetThemeColor(GameManager.Instance.GameTheme));
            Vector3 vAnchored = worldContainer.GetComponent<RectTransform>().anchoredPosition3D;
            vAnchored.x += fXModifier * i;
            worldContainer.GetComponent<RectTransform>().anchoredPosition3D = vAnchored;


            // Must come after CreateButtons and the star-limit lookup, which both read
            // CurrentWorldID for this pass.
            g.SetNextWorld(true);



            // worldPositionStays is false, so the anchored x offset set above stays relative to
            // megaContainer.
            worldContainer.transform.SetParent(megaContainer.transform, false);

            // Promo worlds use sprite slot 20 and an ordinal label from their own counter: the
            // first gets FIRST, the second SECOND, the third THIRD, and any later one keeps an
            // empty label.
            if (GridLogic.isXperiaWorldIndex(i))
            {
                GameObject introducingContainer1 = (GameObject)Instantiate(promoWorldPrefab, worldContainer.transform.position, worldContainer.transform.rotation);
                // worldPositionStays is true because the banner was instantiated at the
                // container's world position; its anchored position is then copied from the intro
                // prefab.
                introducingContainer1.transform.SetParent(worldContainer.transform, true);
                introducingContainer1.transform.localScale = new Vector3(1,1,1);
                introducingContainer1.GetComponent<RectTransform>().anchoredPosition3D = introducingPrefab.GetComponent<RectTransform>().anchoredPosition3D;
                introducingContainer1.GetComponent<Image>().sprite = arrIntroducingSprites[20];
                
                string strWorldNum = string.Empty;
                if (iXperiaIntroIndex == 0) {
                    strWorldNum = " FIRST ";
                }
                if (iXperiaIntroIndex == 1) {
                    strWorldNum = " SECOND ";
                    
                }
                if (iXperiaIntroIndex == 2) {
                    strWorldNum = " THIRD ";
                }
                introducingContainer1.GetComponentInChildren<Text>().text = strWorldNum;
        
                iXperiaIntroIndex++;
            }
            else if (iIntroduceIndex >= 0 && iIntroduceIndex < 8)
            {
                // iIntroduceIndex counts only non-promo worlds, so banners number them without
                // gaps: if world index 2 is a promo world, world index 3 is labelled WORLD 3. Only
                // the first eight such worlds get a banner, using sprites 0 to 7.
                GameObject introducingContainer = (GameObject)Instantiate(introducingPrefab, worldContainer.transform.position, worldContainer.transform.rotation);
                introducingContainer.transform.SetParent(worldContainer.transform, true);
                introducingContainer.transform.localScale = new Vector3(1,1,1);
                introducingContainer.GetComponent<RectTransform>().anchoredPosition3D = introducingPrefab.GetComponent<RectTransform>().anchoredPosition3D;
                introducingContainer.GetComponent<Image>().sprite = arrIntroducingSprites[iIntroduceIndex];
                introducingContainer.GetComponentInChildren<Text>().text = "WORLD " + (iIntroduceIndex + 1).ToString();
                iIntroduceIndex++;
            }

            arrWorldContainers.Add(worldContainer);
        }


        Timer.End("Create Worlds");
        // Resets CurrentWorldID after the loop has advanced it past every world; MoveToNext then
        // runs iWorldLevel times, e.g. twice for a player in world index 2.
        g.GoToFirstWorld();

        
        WorldMapController wmc = this.GetComponent<WorldMapController>();
        for (int i = 0; i < iWorldLevel; i++)
        {
            wmc.MoveToNext();
        }



        UpdateEnabledWorlds();

        UpdatePopupElements();

		CreateFloatingTiles(GridLogic.GetThemeColor(GameManager.Instance.GameTheme));



        if (GameManager.Instance.CurrentMap != null)
        {
            MapData md = GetMapDataFromMapID(GameManager.Instance.CurrentMap.MapID);
            // Plays the close animation on the tile of the map just played; md is null if that
            // map's world was locked and has no button, and then there is no tile to close.
            if (md != null)
                AnimateButtonClose(md.buttongridIndex);
        }


        //********** NEXT WORLD UNLOCKED POPUP ***********

        if (GameManager.Instance.CheckGameCompletion() && !GameManager.Instance.IsGameCompleted()) {
            // A game that passes the completion check but is not yet marked completed shows the
            // completion screen instead of the next-world check.
            GameManager.Instance.ShowGameComplete();
        }
        else
        {
            // The popup is instantiated only when UnlockNextWorld returns true and a popup prefab
            // is assigned.
            bool bShowNextWorldPopup = GameManager.Instance.UnlockNextWorld();
            if (bShowNextWorldPopup)
            {
                Debug.Log("!!!!!!SHOW NEXT WORLD UNLOCK!!!!!!!!!!!");
                if (popupWorldUnlock != null)
                {
                    Instantiate(popupWorldUnlock, new Vector3(0f, 0f, 0f), this.transform.rotation);
                }
            }
            else
            {
                Debug.Log("NO NEED TO SHOW NEXT WORLD UNLOCK");
            }
        }

        GameManager.PreparePromoPopup();

        
    }

    /// <summary>
    /// Activates only the current world's container and its immediate neighbours and deactivates
    /// the rest; with current index 3, containers 2, 3 and 4 stay on, and at index 0 only 0 and 1.
    /// OnWorldChanged runs this again after each move.
    /// </summary>
    private void UpdateEnabledWorlds()
    {
        
        int iWorldNr = GameManager.Instance.Wmanager.GetWorldIndex(GameManager.Instance.CurrentWorldID);
        for (int i = 0; i < arrWorldContainers.Count; i++)
        {
            GameObject go = arrWorldContainers[i];
            if (i == iWorldNr || i == iWorldNr - 1 || i == iWorldNr + 1)
            {
                go.SetActive(true);
            }
            else
            {
                go.SetActive(false);
            }
        }
            
    }

    public void ReloadWorlds()
    {
        // Loads the scene named WorldMap in place of the current one.
        Application.LoadLevel("WorldMap");
    }


    public void UnlockWorldPressed(int iWorldNumber)
    {
        ShopManager sm = GameManager.Instance.GetShopManager();
        if (sm != null)
        {
            string strItemID = sm.GetWorldUnlockItemID(iWorldNumber);
            if (strItemID.Length > 0) { 
            }
        }
    }

    /// <summary>
    /// index is a MapData.buttongridIndex; values past the end of arrButtons are ignored.
    /// </summary>
    public void AnimateButtonOpen(int index)
    {
        if (index < arrButtons.Count) {
            Button b = arrButtons[index];
            Animator anim = b.GetComponent<Animator>();
            anim.Play("MapTileOpen");
        }
    }

    public void AnimateButtonClose(int index)
    {
        if (index < arrButtons.Count)
        {
            Button b = arrButtons[index];
            Animator anim = b.GetComponent<Animator>();
            anim.Play("MapTileClose");
        }
    }

    /// <summary>
    /// Linear search over every world's buttons; returns the first match, or null when no button
    /// carries that ID, as for maps in locked worlds, which get no buttons.
    /// </summary>
    public MapData GetMapDataFromMapID(string mapID)
    {
        foreach (Button b in arrButtons) {
            MapData md = b.GetComponent<MapData>();
            if (md != null && md.mapID.Equals(mapID))
            {
                return md;
            }
        }
        return null;
    }


    /// <summary>
    /// Walks iCount (36) grid slots row by row and creates a tile button for each slot that matches
    /// a map of the current world by X and Y. Slot 0 and every iMapsRowLimit-th slot after it start
    /// a new row: x resets to 0 and the row number counts down from iMapsRowLimit - 1. With a row
    /// limit of 6, slots 0 to 5 are row 5 with x 0 to 5, and slot 6 begins row 4, 78 units lower.
    /// Slots with no matching map stay empty.
    /// </summary>
    private void CreateButtons(GameObject parent)
    {


        float fTileSize = 78.0f;

        int iMapsRowLimit = GameManager.WorldMapSizeX;

        float fX = 0;
        float fY = 0;
        int iCount = 36;

        int iXForButtons = 0;
        int iYForButtons = iMapsRowLimit;

        // Total stars the player has; each map compares it with its own unlock cost below.
        int iTotal = GameManager.Instance.Wmanager.ITotalStarAmount;
        

        for (int i = 0; i < iCount; i++)
        {
            fX += fTileSize;

            iXForButtons++;

            if (i % iMapsRowLimit == 0)
            {
                fY -= fTileSize;
                fX = 0;
                iYForButtons--;
                iXForButtons = 0;
            }


            WorldObject currentWorld = GameManager.Instance.Wmanager.GetWorld(GameManager.Instance.CurrentWorldID);
            PopupLogic pLogic = null;
            if (popupObject != null)
            {
                pLogic = popupObject.GetComponent<PopupLogic>();
            }

            // Only the first map matching a slot gets a button; the break at the end stops the
            // scan there.
            foreach (MapObject mo in currentWorld.ArrMaps) {
                if (mo.X == iXForButtons && mo.Y == iYForButtons)
                {



                    Vector3 currPos = new Vector3(transform.position.x + fX, transform.position.y + fY, transform.position.z);
                    Button b = Instantiate(buttonPrefab, currPos,
                                                transform.rotation) as Button;

                    b.transform.SetParent(parent.transform, false);

                    // Reparented to the canvas for every button created; Start later moves the
                    // container under megaContainer.
                    parent.transform.SetParent(menuCanvas.transform, false);
                    Renderer r = b.gameObject.GetComponentInChildren<Renderer>();
                    if (r != null)
                    {
						r.material.color = GridLogic.GetThemeColor(GameManager.Instance.GameTheme);
                    }
                    b.gameObject.GetComponent<MapData>().mapID =  mo.MapID;
                    b.gameObject.GetComponent<MapData>().starsRequired = mo.StarAmountToUnlock;
                    // Count is read before the Add at the end of this block, so this equals the
                    // button's index in arrButtons.
                    b.gameObject.GetComponent<MapData>().buttongridIndex = arrButtons.Count;
                    b.gameObject.GetComponent<MapData>().grid = this;

                    if (pLogic != null) {

                        // The lambda captures this button and pLogic, so each button passes its
                        // own MapData; no listener is added when popupObject is unset.
                        b.onClick.AddListener(() => { pLogic.OnStageButtonPressed(b.gameObject.GetComponent<MapData>()); } );
                    }


                    if (meshCreator != null) {

                        Vector3 cp = currPos;
                        // 0.012820513 is 1/78, one over fTileSize, so each tile step becomes one
                        // unit; the button's screen y becomes the shadow's z and y is flattened to
                        // 0.
                        cp.x = currPos.x * 0.012820513f;
                        cp.z = currPos.y * 0.012820513f;
                        cp.y = 0.0f;

                        Vector3 rotation = new Vector3();
                        rotation.x = 0.5f;
                        rotation.y = 0.5f;
                        rotation.z = 0.5f;
                        GameObject go = meshCreator.CreateShadow(mCamera, cp, rotation,  0.075f, 0.75f, shadowPrefab);
                        go.transform.SetParent(parent.transform, false);
                    }

                    bool unLocked = true;
                   
                        // A map is locked while the player's total stars are below its
                        // StarAmountToUnlock; a locked tile hides its number texts.
                        if (iTotal < mo.StarAmountToUnlock)
                        {
                            unLocked = false;
                        }

                    Text[] arrTexts = b.GetComponentsInChildren<Text>();
                    foreach (Text txt in arrTexts) {
                        if (txt.name.Equals("Text") || txt.name.Equals("TextShadow")) {
                            if (unLocked) {
                                txt.text = mo.LocalMapNumber.ToString();

                            }
                            else
                            {
                                txt.enabled = false;
                            }
                        }
                    }

                    //Completion
                    int iStars = 0;
                    // Stars earned on this map, 0 when there is no progress record.
                    ProgressData prog = CompletionLogic.GetPlayerProgress(mo.MapID);
                    if (prog != null) {
                        iStars = prog.stars;
                    }

                    Image[] arrStars = b.GetComponentsInChildren<Image>();
                    // With no stars, every image whose name contains Star is hidden, LockedStars
                    // included; the locked branch below re-enables that one, so it must run after
                    // this.
                    if (iStars == 0)
                    {
                        foreach (Image im in arrStars) {
                            if (im.name.Contains("Star"))
                            {
                                im.enabled = false;
                            }
                        }
                    }
                    // Earned stars light images Star1 to StarN in order; e.g. 2 stars swap Star1
                    // and Star2 to the completed sprite.
                    for (int j = 0; j < iStars; j++)
                    {
                        string strTagName = "Star" + (j+1).ToString();
                        foreach (Image im in arrStars) {
                            if (im.name.Equals(strTagName))
                            {
                                im.sprite = completedStarSprite;
                                break;
                            }
                        }
                    }

                    if (!unLocked) { 
                        foreach (Image im in arrStars) {
                            if (im.name.Equals("LockedIcon")) {
                                im.enabled = true;
                            }
                            if (im.name.Equals("LockedStars")) {
                                im.enabled = true;
                            }
                        }

                        foreach (Text txt in arrTexts)
                        {
                            if (txt.name.Equals("LockedAmount"))
                            {
                                txt.enabled = true;
                                txt.text = "" + mo.StarAmountToUnlock;
                            }
                        }
                    }

                    arrButtons.Add(b);

                    break;
                }
            }

        }


    }

    /// <summary>
    /// Called when the map moves to another world: refreshes the popup, spawns tracers on the
    /// shared MeshCreator, and re-applies which containers are active.
    /// </summary>
    public void OnWorldChanged()
    {
        UpdatePopupElements();
        //Create tracers
        SpawnTracers();
        
        UpdateEnabledWorlds();
    }



    private void SpawnTracers()
    {
        if (meshCreator != null) {
            meshCreator.CreateTracers(true);
        }
    }
    
    /// <summary>
    /// Writes the total stars into texts tagged AmountEdit and the total score into
    /// TotalScoreAmount; it runs every frame from Update and returns early when no popup is
    /// assigned.
    /// </summary>
    private void UpdatePopupElements()
    {
        if (popupObject == null) {
            return;
        }

        Text[] arrTexts = popupObject.GetComponentsInChildren<Text>();
        foreach (Text txt in arrTexts) {
            if (txt.tag.Equals("AmountEdit"))
            {
                
                txt.text = "" + GameManager.Instance.Wmanager.ITotalStarAmount;
            }
            if (txt.name.Equals("TotalScoreAmount"))
            {
                txt.text = string.Empty + CompletionLogic.GetTotalScore().Get();
            }
        }
    }

    // Update is called once per frame
    void Update () {

        UpdatePopupElements();
    }
        
    /// <summary>
    /// Moves and flattens the shared MeshCreator the same way as each world's own MeshCreator.
    /// </summary>
    private void CreateFloatingTiles(Color color)
    {
        if (meshCreator != null) {
            meshCreator.Move(new Vector3(0.0f, -1f, 0.0f));
            meshCreator.Scale(new Vector3(2f,0f,2f));
        }
    }
}
