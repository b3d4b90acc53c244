// The four scenes that the scripts load by name and the prefabs they instantiate, built as the
// engine would load them: the game's own components on blank placeholder objects (a Renderer
// where the code colours or hides a piece), wired as the scenes wire them.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Shared by every builder below: the Engine.Prefab callback fills it, and the scene builders,
    /// WirePieces and PreviewPopup read it by key, so Register has to run before any scene is
    /// built.
    /// </summary>
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    /// <summary>
    /// These two sprites are handed out to the level button prefab, the preview popup and the world
    /// map grid, so all of them work with the same two objects.
    /// </summary>
    static readonly Sprite starCompleted = new Sprite("StarCompleted");
    static readonly Sprite starNotCompleted = new Sprite("StarNotCompleted");

    /// <summary>
    /// Registers the prefabs, two resources and four scene builders with Engine; Session calls it
    /// right after Engine.Reset and before the first Application.LoadLevel.
    /// </summary>
    public static void Register()
    {
        // Empties the dictionary so that entries from an earlier Register do not stay in it.
        prefabs.Clear();
        // The order inside this callback matters, because later entries read earlier ones:
        // MenuMusic exists before MainMenuPrefab reads it, Player before its Overcharge child, and
        // every piece before WirePieces fills PreviewGrid.
        Engine.Prefab(() =>
        {
            prefabs["MenuMusic"] = Music("MenuMusic", "menu_music");
            prefabs["GameMusic"] = Music("GameMusic", "game_music");
            prefabs["MainMenu"] = MainMenuPrefab();
            prefabs["Player"] = Piece("Player", typeof(Animator));
            Obj("Overcharge", prefabs["Player"].transform);
            prefabs["Tile"] = Piece("Tile");
            prefabs["BlockerOriginal"] = Piece("BlockerOriginal", typeof(Animator), typeof(BlockerOriginalScript));
            // Adds four events to the blocker's Animator, one for each collide state. For example,
            // the state Block_default_collide_left calls AnimationDone at time 0.5.
            foreach (string side in new[] { "left", "right", "top", "bottom" })
                prefabs["BlockerOriginal"].GetComponent<Animator>().events.Add(new AnimationEvent { stateName = "Block_default_collide_" + side, time = 0.5f, functionName = "AnimationDone" });
            prefabs["Goal"] = Piece("Goal");
            prefabs["Teleport"] = Piece("Teleport");
            Obj("TeleportEnter", prefabs["Teleport"].transform).AddComponent<ParticleSystem>();
            Obj("TeleportExit", prefabs["Teleport"].transform).AddComponent<ParticleSystem>();
            prefabs["FloorButton"] = Piece("FloorButton");
            prefabs["LaserWall"] = Piece("LaserWall");
            Obj("SearchLights", prefabs["LaserWall"].transform).AddComponent<Animator>();
            Obj("Laser", prefabs["LaserWall"].transform).AddComponent<ParticleSystem>();
            prefabs["GridShadow"] = Piece("GridShadow");
            prefabs["ButtonShadow"] = Piece("ButtonShadow");
            prefabs["PreviewGrid"] = Obj("PreviewGrid");
            // WirePieces indexes the piece prefabs, so it throws KeyNotFoundException if it runs
            // before any of them has been added above.
            WirePieces(prefabs["PreviewGrid"].AddComponent<Grid>());
            prefabs["LevelButton"] = LevelButtonPrefab();
            prefabs["LockedWorld"] = Ui("LockedWorld");
            Img("LockIcon", prefabs["LockedWorld"].transform);
            Label("StarUnlockAmount", prefabs["LockedWorld"].transform);
            prefabs["Introducing"] = Ui("Introducing");
            prefabs["Introducing"].AddComponent<Image>();
            Label("IntroText", prefabs["Introducing"].transform);
            prefabs["WorldUnlockPopup"] = Ui("WorldUnlockPopup");
            Label("WorldUnlockText", prefabs["WorldUnlockPopup"].transform, "New world unlocked!");
            // The close button deactivates the popup prefab it belongs to.
            Btn("CloseUnlock", prefabs["WorldUnlockPopup"].transform, prefabs["WorldUnlockPopup"], p => p.SetActive(false));
            prefabs["PromoPopup"] = Ui("PromoPopup");
            PromoPopupController promo = prefabs["PromoPopup"].AddComponent<PromoPopupController>();
            Btn("ClosePromo", promo.transform, promo, c => c.ClosePopup());
            prefabs["AdHint"] = Ui("AdHint");
            PromoPopupController adHint = prefabs["AdHint"].AddComponent<PromoPopupController>();
            Label("AdHintText", adHint.transform, "Stuck? Watch an ad for a hint");
            Btn("CloseAdHint", adHint.transform, adHint, c => c.ClosePopup());
            return prefabs;
        });
        // Indexing here needs the callback to have filled the dictionary by the time Engine.Prefab
        // returns; if it has not, the indexer throws KeyNotFoundException.
        Engine.RegisterResource("PromoPopup", prefabs["PromoPopup"]);
        Engine.RegisterResource("AdHint", prefabs["AdHint"]);
        // Each name must match exactly the string passed to Application.LoadLevel, such as
        // "WorldMap" and "MainMenu" below and "SplashScreen" in Session.
        Engine.RegisterScene("SplashScreen", SplashScreenScene);
        Engine.RegisterScene("MainMenu", MainMenuScene);
        Engine.RegisterScene("WorldMap", WorldMapScene);
        Engine.RegisterScene("TiltGame", TiltGameScene);
    }

    /// <summary>
    /// SetParent with false keeps the new object's local position, rotation and scale instead of
    /// keeping its world placement.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Every UI element gets a RectTransform on top of the plain object.
    /// </summary>
    static GameObject Ui(string name, Transform parent = null)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<RectTransform>();
        return go;
    }

    /// <summary>
    /// With no text given, the label starts as an empty string.
    /// </summary>
    static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image Img(string name, Transform parent, Sprite sprite = null)
    {
        Image image = Ui(name, parent).AddComponent<Image>();
        image.sprite = sprite;
        return image;
    }

    /// <summary>
    /// The listener is registered on the button's onClick with its target. When call is null the
    /// button gets no listener at all, which is how buttons are built that only exist to be looked
    /// up or assigned.
    /// </summary>
    static Button Btn<T>(string name, Transform parent, T target, Action<T> call) where T : UnityEngine.Object
    {
        Button b = Ui(name, parent).AddComponent<Button>();
        if (call != null)
            b.onClick.AddPersistentListener(target, call);
        return b;
    }

    /// <summary>
    /// Turns a plain Action into an Action&lt;Button&gt; with a null target. A null call stays
    /// null, so the generic overload adds no listener.
    /// </summary>
    static Button Btn(string name, Transform parent, Action call = null)
    {
        // The cast is needed so the conditional expression has one type, Action<Button>, on both
        // branches.
        return Btn<Button>(name, parent, null, call == null ? null : (Action<Button>)(b => call()));
    }

    /// <summary>
    /// Returns the same object so that deactivation can be written inline where a field is
    /// assigned.
    /// </summary>
    static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Every piece gets a Renderer, and then each extra component type in the order given. For
    /// example, BlockerOriginal ends up with Renderer, Animator and BlockerOriginalScript.
    /// </summary>
    static GameObject Piece(string name, params Type[] parts)
    {
        GameObject go = Obj(name);
        go.AddComponent<Renderer>();
        foreach (Type part in parts)
            go.AddComponent(part);
        return go;
    }

    static GameObject Music(string name, string clip)
    {
        GameObject go = Obj(name);
        // The clip name is what Session.Describe prints as "music <name>" while the source is
        // playing.
        go.AddComponent<AudioSource>().clip = new AudioClip(clip);
        return go;
    }

    /// <summary>
    /// A popup is a UI object with an Animator and a PopupLogic. arrButtonsDisable is set to an
    /// empty array rather than left null.
    /// </summary>
    static PopupLogic Popup(string name, Transform parent)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Animator>();
        PopupLogic popup = go.AddComponent<PopupLogic>();
        popup.arrButtonsDisable = new Button[0];
        return popup;
    }

    /// <summary>
    /// The CanvasGroup is what Session.Visible checks: a page whose alpha is 0 or below counts as
    /// hidden, together with everything under it.
    /// </summary>
    static GameObject Page(string name, Transform parent)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<CanvasGroup>();
        return go;
    }

    /// <summary>
    /// DialogText starts empty, and the Yes and No buttons are created without listeners; they are
    /// only stored on the PopupLogic.
    /// </summary>
    static PopupLogic DialogPopup(Transform parent)
    {
        PopupLogic p = Popup("Dialog", parent);
        Label("DialogText", p.transform);
        p.dialogYes = Btn("Yes", p.transform);
        p.dialogNo = Btn("No", p.transform);
        return p;
    }

    /// <summary>
    /// Unlike the dialog, this popup has only an OK button, stored as dialogYes; dialogNo stays
    /// unset.
    /// </summary>
    static PopupLogic ErrorPopup(Transform parent)
    {
        PopupLogic p = Popup("ErrorPopup", parent);
        Label("DialogText", p.transform);
        p.dialogYes = Btn("OK", p.transform);
        return p;
    }

    /// <summary>
    /// The camera object is tagged "MainCamera".
    /// </summary>
    static Camera MainCamera()
    {
        GameObject go = Obj("Main Camera");
        go.tag = "MainCamera";
        return go.AddComponent<Camera>();
    }

    /// <summary>
    /// The WorldMap builder reads the Canvas component of this object back into grid.menuCanvas.
    /// </summary>
    static GameObject Canvas()
    {
        GameObject canvas = Ui("Canvas");
        canvas.AddComponent<Canvas>();
        return canvas;
    }

    /// <summary>
    /// Each variant slot gets the same placeholder prefab: 4 players, 4 goals, 3 teleports, 3 floor
    /// buttons and 3 laser walls. Any index the grid picks therefore instantiates the same object.
    /// </summary>
    static void WirePieces(Grid grid)
    {
        grid.playerPrefab = Enumerable.Repeat(prefabs["Player"], 4).ToArray();
        grid.tilePrefab = prefabs["Tile"];
        grid.blockPrefab = prefabs["BlockerOriginal"];
        grid.goalPrefab = Enumerable.Repeat(prefabs["Goal"], 4).ToArray();
        grid.teleportPrefab = Enumerable.Repeat(prefabs["Teleport"], 3).ToArray();
        grid.buttonPrefab = Enumerable.Repeat(prefabs["FloorButton"], 3).ToArray();
        grid.blockwallPrefab = Enumerable.Repeat(prefabs["LaserWall"], 3).ToArray();
        grid.gridShadowPrefab = prefabs["GridShadow"];
    }

    /// <summary>
    /// Built once as a prefab. SplashScreenScene hands it to SplashScreen as mainMenu, and
    /// MainMenuScene instantiates it.
    /// </summary>
    static GameObject MainMenuPrefab()
    {
        GameObject root = Ui("MainMenuScreen");
        GameObject menuGo = Ui("MainMenu", root.transform);
        MainMenu menu = menuGo.AddComponent<MainMenu>();
        PopupLogic dialog = DialogPopup(root.transform);
        PopupLogic settings = SettingsPopup(root.transform);
        menu.playButton = Btn("Play", menuGo.transform, () => Application.LoadLevel("WorldMap")).gameObject;
        // The play and menu buttons also get a Renderer, alongside their Button.
        menu.playButton.AddComponent<Renderer>();
        menu.menuButton = SettingsButton(menuGo.transform, settings).gameObject;
        menu.menuButton.AddComponent<Renderer>();
        // The Shop button from the HUD is not needed here, so the out value is discarded.
        ShopHud(menuGo.transform, out _);
        // In the main menu the shop closes to neither a stage preview nor a game popup, so both
        // are null.
        ShopPopup(root.transform, null, null);
        Btn("Exit", menuGo.transform, dialog, d => d.OpenMenuExitConfirmationPopup());
        menu.nofbLayout = Ui("NoFacebookLayout", menuGo.transform);
        Btn("FacebookConnect", menu.nofbLayout.transform, () => GameManager.Instance.FbLogic.CallFBLogin());
        menu.fbLayout = Ui("FacebookLayout", menuGo.transform);
        // Logs out first and then has the menu refresh its layouts.
        Btn("FacebookLogout", menu.fbLayout.transform, menu, m =>
        {
            FacebookLogic.CallFBLogout();
            m.UpdateMenuFBStatus();
        });
        menu.meshCreator = Ui("Background", root.transform).AddComponent<MeshCreator>();
        menu.backgroundMusic = prefabs["MenuMusic"];
        return root;
    }

    /// <summary>
    /// Builds four pages on one popup. The main page holds the Connect, Music, Sound, page-switch
    /// and close buttons; each of the other three pages holds a label and a BackToSettings button.
    /// </summary>
    static PopupLogic SettingsPopup(Transform parent)
    {
        PopupLogic popup = Popup("SettingsPopup", parent);
        PopupAnimations pages = popup.gameObject.AddComponent<PopupAnimations>();
        pages.settingsContent = Page("SettingsPage", popup.transform);
        pages.creditsContent = Page("CreditsPage", popup.transform);
        pages.contactContent = Page("ContactPage", popup.transform);
        pages.tosContent = Page("TermsPage", popup.transform);
        ButtonHandler handler = popup.gameObject.AddComponent<ButtonHandler>();
        Transform main = pages.settingsContent.transform;
        Label("Connect", Btn("ConnectButton", main, handler, h => h.OnConnectPressed()).transform, "connect");
        Btn("Music", main, handler, h => h.OnMusicPressed());
        Btn("Sound", main, handler, h => h.OnSoundPressed());
        Btn("Credits", main, pages, p => p.SwitchToCredits());
        Btn("Contact", main, pages, p => p.SwitchToContact());
        Btn("Tos", main, pages, p => p.SwitchToTos());
        Btn("CloseSettings", main, popup, p => p.HandleSettingsClose());
        foreach (GameObject page in new[] { pages.creditsContent, pages.contactContent, pages.tosContent })
        {
            // Names and text come from the page name. For example, "CreditsPage" gets a label
            // named "CreditsText" that reads "Credits".
            Label(page.name.Replace("Page", "Text"), page.transform, page.name.Replace("Page", string.Empty));
            Btn("BackToSettings", page.transform, pages, p => p.SwitchToMain());
        }
        return popup;
    }

    /// <summary>Opens the settings popup on its main page.</summary>
    static Button SettingsButton(Transform parent, PopupLogic settings)
    {
        return Btn("Settings", parent, settings, s =>
        {
            // The popup type is set before ShowPopup. SwitchToMain then returns to the main page
            // even if the popup was last closed on credits; it depends on SettingsPopup having
            // added PopupAnimations.
            s.EType = TypeDefine.ePOPUPTYPE.ePOPUPTYPE_SETTINGS;
            s.ShowPopup();
            s.GetComponent<PopupAnimations>().SwitchToMain();
        });
    }

    /// <summary>The shop popup; its ButtonHandler closes it back to the stage preview or the game
    /// popup where one is given.</summary>
    static PopupLogic ShopPopup(Transform parent, PopupLogic preview, PopupLogic game)
    {
        PopupLogic shopPopup = Popup("ShopPopup", parent);
        ShopLogic shop = shopPopup.gameObject.AddComponent<ShopLogic>();
        ButtonHandler shopHandler = shopPopup.gameObject.AddComponent<ButtonHandler>();
        // settingsLogic points at the shop popup itself.
        shopHandler.settingsLogic = shopPopup;
        shopHandler.previewLogic = preview;
        shopHandler.gameLogic = game;
        shop.adInformationTxt = Label("AdInformation", shopPopup.transform);
        shop.playButton = Btn("WatchAd", shopPopup.transform, shop, s => s.OnVideoAdPressed()).gameObject;
        shop.closeButton = Btn("CloseShop", shopPopup.transform, shopPopup, s => s.HandleShopClose()).gameObject;
        shop.movieReady = Img("MovieReady", shopPopup.transform).gameObject;
        shop.movieUnready = Img("MovieUnready", shopPopup.transform).gameObject;
        return shopPopup;
    }

    /// <summary>The hint counter with its badges and the Shop button.</summary>
    static ShopButtonLogic ShopHud(Transform parent, out Button shop)
    {
        GameObject hud = Ui("Hud", parent);
        ShopButtonLogic hint = hud.AddComponent<ShopButtonLogic>();
        hint.hintGreen = Ui("HintArrow", hud.transform);
        hint.hintGreen.AddComponent<Animator>();
        hint.hintAmount = Label("HintAmount", hud.transform);
        // The three amount badges start inactive.
        hint.amountAdd = Inactive(Img("HintAdd", hud.transform).gameObject);
        hint.amountSub = Inactive(Img("HintSub", hud.transform).gameObject);
        hint.amountZero = Inactive(Img("HintZero", hud.transform).gameObject);
        hint.adAvailable = Img("AdAvailable", hud.transform).gameObject;
        hint.adNotAvailable = Img("AdNotAvailable", hud.transform).gameObject;
        // The Shop button goes out to the caller; TiltGameScene stores it in game.shopButton.
        shop = Btn("Shop", hud.transform, hint, h => h.OnShopPressed());
        return hint;
    }

    /// <summary>
    /// A level button carries Button, MapData and Animator, a text label, three stars set to not
    /// completed, locked parts that start disabled, and a Tile piece as a child.
    /// </summary>
    static GameObject LevelButtonPrefab()
    {
        GameObject b = Ui("LevelButton");
        b.AddComponent<Button>();
        b.AddComponent<MapData>();
        b.AddComponent<Animator>();
        Label("Text", b.transform);
        for (int i = 1; i <= 3; i++)
            Img("Star" + i, b.transform, starNotCompleted);
        Img("LockedIcon", b.transform).enabled = false;
        Img("LockedStars", b.transform).enabled = false;
        Label("LockedAmount", b.transform).enabled = false;
        Piece("Tile").transform.SetParent(b.transform, false);
        return b;
    }

    static void SplashScreenScene()
    {
        // The audio manager is built in the splash scene, the first scene loaded.
        GameObject audio = Obj("GLOBAL_AUDIO_MANAGER");
        AudioManager am = audio.AddComponent<AudioManager>();
        audio.AddComponent<AudioListener>();
        // Fills every public AudioClip field of AudioManager through reflection, naming each clip
        // after its field without "sound_". For example, a field named sound_x gets a clip named
        // x.
        foreach (var clip in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            clip.SetValue(am, new AudioClip(clip.Name.Replace("sound_", string.Empty)));
        MainCamera();
        GameObject splash = Ui("SplashScreen", Canvas().transform);
        splash.AddComponent<SplashScreen>().mainMenu = prefabs["MainMenu"];
        Img("Logo", splash.transform);
    }

    /// <summary>
    /// The main menu scene is only a camera plus a fresh instance of the MainMenu prefab.
    /// </summary>
    static void MainMenuScene()
    {
        MainCamera();
        UnityEngine.Object.Instantiate(prefabs["MainMenu"]);
    }

    /// <summary>
    /// Wires the world map. The ButtonGrid object also carries the map controller and a
    /// ButtonHandler, and the preview, settings and shop popups are linked back to it.
    /// </summary>
    static void WorldMapScene()
    {
        Camera cam = MainCamera();
        GameObject canvas = Canvas();
        GameObject mapGo = Ui("ButtonGrid", canvas.transform);
        PopupLogic preview = PreviewPopup(canvas.transform, cam);
        // The error popup is not referenced by anything here.
        ErrorPopup(canvas.transform);
        ButtonGrid grid = mapGo.AddComponent<ButtonGrid>();
        WorldMapController map = mapGo.AddComponent<WorldMapController>();
        ButtonHandler mapHandler = mapGo.AddComponent<ButtonHandler>();
        mapHandler.previewLogic = preview;
        preview.buttonGrid = grid;
        PopupLogic settings = SettingsPopup(canvas.transform);
        settings.buttonGrid = grid;
        mapHandler.settingsLogic = settings;
        SettingsButton(canvas.transform, settings);
        ShopHud(canvas.transform, out _);
        // Here the shop closes back to the stage preview.
        ShopPopup(canvas.transform, preview, null);
        // The grid receives the Button component of the LevelButton prefab, not the prefab object
        // itself.
        grid.buttonPrefab = prefabs["LevelButton"].GetComponent<Button>();
        grid.menuCanvas = canvas.GetComponent<Canvas>();
        grid.mCamera = cam;
        grid.popupObject = preview.gameObject;
        grid.shadowPrefab = prefabs["ButtonShadow"];
        grid.meshCreator = Ui("Background", canvas.transform).AddComponent<MeshCreator>();
        grid.lockedPrefab = prefabs["LockedWorld"];
        grid.introducingPrefab = prefabs["Introducing"];
        // The promo world slot reuses the Introducing prefab.
        grid.promoWorldPrefab = prefabs["Introducing"];
        // Makes 21 sprites, named Introducing1 to Introducing21.
        grid.arrIntroducingSprites = Enumerable.Range(1, 21).Select(i => new Sprite("Introducing" + i)).ToArray();
        grid.popupWorldUnlock = prefabs["WorldUnlockPopup"];
        grid.completedStarSprite = starCompleted;
        grid.notcompletedStarSprite = starNotCompleted;
        // The world lock starts inactive.
        map.worldLock = Inactive(Ui("WorldLock", canvas.transform));
        Img("LockIcon", map.worldLock.transform);
        map.nextArrow = Btn("NextWorld", canvas.transform, map, m => m.MoveToNextAnimate()).gameObject;
        map.previousArrow = Btn("PreviousWorld", canvas.transform, map, m => m.MoveToPreviousAnimate()).gameObject;
        Btn("MainMenu", canvas.transform, () => Application.LoadLevel("MainMenu"));
        Img("ThemeBackground", Ui("ThemeFrame", canvas.transform).AddComponent<UIColorizer>().transform);
    }

    /// <summary>
    /// The stage preview popup holds three pages: a map view, the player's score and a highscore
    /// table.
    /// </summary>
    static PopupLogic PreviewPopup(Transform parent, Camera cam)
    {
        PopupLogic p = Popup("Popup", parent);
        p.cameraInUse = cam;
        // The preview renders with the shared PreviewGrid prefab's Grid, not with a grid of its
        // own.
        p.gridToUse = prefabs["PreviewGrid"].GetComponent<Grid>();
        p.previewTransform = Ui("PreviewAnchor", p.transform).transform;
        p.completedStarSprite = starCompleted;
        p.noncompletedStarSprite = starNotCompleted;
        // The star amount label is tagged "AmountEdit".
        Label("StarAmount", p.transform).gameObject.tag = "AmountEdit";
        Label("TotalScoreAmount", p.transform);
        PopupAnimations pages = p.gameObject.AddComponent<PopupAnimations>();
        pages.MapViewContent = Page("MapView", p.transform);
        pages.OwnScoreContent = Page("OwnScore", p.transform);
        pages.HighscoreContent = Page("Highscores", p.transform);
        Label("Levelnumber", pages.MapViewContent.transform).gameObject.AddComponent<Animator>();
        for (int i = 1; i <= 3; i++)
            Img("Star" + i, pages.MapViewContent.transform, starNotCompleted);
        Btn("PlayPanel", pages.MapViewContent.transform, () => GameManager.Instance.OpenGameScene(false));
        Btn("Scores", pages.MapViewContent.transform, p, x => x.SwitchToHighscore());
        Label("LevelScoreAmount", pages.OwnScoreContent.transform);
        Btn("MapView", pages.OwnScoreContent.transform, p, x => x.SwitchToMapView());
        // Five highscore rows start inactive; the player's own row starts active.
        pages.arrHighScoreEntries = Enumerable.Range(1, 5).Select(i => Entry("Entry" + i, pages.HighscoreContent.transform, false)).ToArray();
        pages.ownHighScoreEntry = Entry("OwnEntry", pages.HighscoreContent.transform, true);
        Btn("ClosePreview", pages.MapViewContent.transform, p, x => x.CloseStagePopup());
        // Partway into the ShowLittle state, at time 0.25, the Animator calls ShowPreviewGrid.
        p.GetComponent<Animator>().events.Add(new AnimationEvent { stateName = "ShowLittle", time = 0.25f, functionName = "ShowPreviewGrid" });
        return p;
    }

    /// <summary>
    /// A highscore row: three empty labels for name, position and score, with its active state set
    /// by the caller.
    /// </summary>
    static GameObject Entry(string name, Transform parent, bool active)
    {
        GameObject entry = Ui(name, parent);
        Label("EntryName", entry.transform);
        Label("EntryPosition", entry.transform);
        Label("EntryScore", entry.transform);
        entry.SetActive(active);
        return entry;
    }

    /// <summary>
    /// The play scene. The object named "Grid" carries Grid, ScoreLogic, GameEndAnimation,
    /// MeshCreator and ButtonHandler; Session.GameGrid finds it by that name, which tells it apart
    /// from PreviewGrid.
    /// </summary>
    static void TiltGameScene()
    {
        Camera cam = MainCamera();
        GameObject canvas = Canvas();
        GameObject gridGo = Obj("Grid");
        Grid grid = gridGo.AddComponent<Grid>();
        ScoreLogic score = gridGo.AddComponent<ScoreLogic>();
        GameEndAnimation end = gridGo.AddComponent<GameEndAnimation>();
        gridGo.AddComponent<MeshCreator>();
        ButtonHandler gridHandler = gridGo.AddComponent<ButtonHandler>();
        WirePieces(grid);
        grid.GameCamera = cam;
        grid.musicObject = prefabs["GameMusic"];
        grid.menuMusicObject = prefabs["MenuMusic"];
        grid.tutorialLogic = Tutorial(canvas.transform);

        PopupLogic game = Popup("GamePopup", canvas.transform);
        game.scoreLogic = score;
        game.gridToUse = grid;
        game.cameraInUse = cam;
        foreach (string name in new[] { "MovesAmount", "TimeAmount", "ScoreAmount", "TotalScoreAmount" })
            Label(name, game.transform);
        Ui("StarContainer", Ui("StageClear", game.transform).transform).AddComponent<Animator>();
        game.stageFailed = Inactive(Ui("StageFailed", game.transform));
        // The fail animation's LoseAnim state calls OnFailAnimationEnd at time 1, and its
        // PopupAnimations points failedContent at the same object.
        game.stageFailed.AddComponent<Animator>().events.Add(new AnimationEvent { stateName = "LoseAnim", time = 1, functionName = "OnFailAnimationEnd" });
        game.stageFailed.AddComponent<PopupAnimations>().failedContent = game.stageFailed;
        Label("TryAgain", game.stageFailed.transform, "Try again");
        end.gamePopup = game;
        gridHandler.gameLogic = game;

        PopupLogic dialog = DialogPopup(canvas.transform);
        dialog.gridToUse = grid;
        ErrorPopup(canvas.transform);

        // In the game scene the shop closes back to the game popup.
        ShopPopup(canvas.transform, null, game);
        PopupLogic settings = SettingsPopup(canvas.transform);
        settings.gridToUse = grid;
        gridHandler.settingsLogic = settings;

        // ShopHud's out parameter writes straight into game.shopButton.
        ShopButtonLogic hint = ShopHud(canvas.transform, out game.shopButton);
        Transform hud = hint.transform;
        Btn("Hint", hud, hint, h => h.OnHintPressed());
        SettingsButton(hud, settings);
        Btn("Reset", hud, grid, g => g.ResetMap());
        Btn("Back", hud, dialog, d => d.OpenGameExitConfirmPopup());
        // Next and previous level step the map selection by +1 and -1.
        Btn("NextLevel", hud, () => GridLogic.SelectNextPrevMap(1));
        Btn("PreviousLevel", hud, () => GridLogic.SelectNextPrevMap(-1));
        Btn("Solve", hud, grid, g => g.Solve());
        Btn("MainMenu", hud, grid, g => g.MainMenu());
    }

    /// <summary>
    /// The tutorial's data panel starts inactive, and its text label sits inside that panel.
    /// </summary>
    static TutorialLogic Tutorial(Transform parent)
    {
        GameObject go = Ui("Tutorial", parent);
        TutorialLogic tutorial = go.AddComponent<TutorialLogic>();
        tutorial.Arrow = Ui("Arrow", go.transform);
        tutorial.ArrowHead = Ui("ArrowHead", tutorial.Arrow.transform);
        tutorial.ArrowBase = Ui("ArrowBase", tutorial.Arrow.transform);
        tutorial.TitleData = Ui("TitleData", go.transform);
        tutorial.TutorialData = Inactive(Ui("TutorialData", go.transform));
        tutorial.TutorialTitleText = Label("TutorialText", tutorial.TutorialData.transform);
        return tutorial;
    }
}
