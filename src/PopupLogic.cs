/*
 * Manages one UI popup through a state (hidden, shown little, fully shown) and a type that picks
 * how a click outside it closes it. Update polls the mouse each frame: a press outside the popup's
 * rect arms bPopupClose, and a release also outside runs the close path for the current type. On
 * the world map, a stage press fills star and level data and creates a preview copy of gridToUse.
 * Update fits that grid once loaded, and horizontal swipes shrink it and step to neighbouring
 * unlocked maps. In game, child Text objects found by name show moves, time and rolled scores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class PopupLogic : MonoBehaviour 
{
	/// <summary>
	/// Decides which input handling Update runs: outside-click closing and swiping only happen
	/// while it is SHOW.
	/// </summary>
	private TypeDefine.ePOPUPSTATE eState;
	/// <summary>
	/// Selects the close branch in Update and gates the in-game text updates, which act only for
	/// the GAME type.
	/// </summary>
	private TypeDefine.ePOPUPTYPE eType;
	
	private Animator 									animator;
	public Camera										cameraInUse; // The used camera used to scale the popup
	public Grid											gridToUse;
	public ButtonGrid									buttonGrid;
	public GameObject									stageFailed;
	public Transform									previewTransform; 
	public Sprite										completedStarSprite;
	public Sprite										noncompletedStarSprite;
	public ScoreLogic									scoreLogic;
	public Button										dialogYes;
	public Button 										dialogNo;
	public Button										shopButton;
	/// <summary>
	/// Buttons switched off while a modal popup is open so clicks behind it do nothing; null
	/// entries are skipped both ways.
	/// </summary>
	public Button[]										arrButtonsDisable;
	
	/// <summary>
	/// Map whose stage button is currently animated open; swipes use its mapID to find the
	/// neighbouring map, and closing uses its grid and index to animate the button shut.
	/// </summary>
	private MapData 									lastUsedMapData;
	/// <summary>
	/// Set when ScaleGridToFit starts fitting the current grid and reset only by
	/// DestroyPreviewGrid, so each preview grid is fitted once.
	/// </summary>
	private bool										bScaleDone = false;
	/// <summary>
	/// The three ids below are Animator parameter hashes filled in Start and reused by the show and
	/// hide methods.
	/// </summary>
	private int 										animBoolID;
	private int 										stayLittleID;
	private int 										animcompleteBoolID;
	
	/// <summary>
	/// Preview grid owned by this popup, created by LoadGameSceneAdditional and destroyed by
	/// DestroyPreviewGrid.
	/// </summary>
	private Grid 										currentGrid;
	private bool 										bPopupClose = false;  // game is closed when and player clicks outside popup AND mousebuttonup is outside popup again
	private Vector2 									fp; // First touch position
	private Vector2 									lp; // Last touch position	
	/// <summary>
	/// Also the divisor for swipeScaler, so a drag of this length shrinks the grid fully.
	/// </summary>
	private float 										dragDistance;  // minimum distance for a swipe to be registered	
	/// <summary>
	/// 1 means full size and 0 fully shrunk, always relative to gridOriginalScale.
	/// </summary>
	private float 										swipeScaler;  // grid is scaled based on this variable	
	private Vector3 									gridOriginalScale;  // original scale is stored here so the scaling can know where to scale from
	/// <summary>
	/// While true, HandleSwipe does not ease the grid back to full size, so the fit animation is
	/// not overwritten.
	/// </summary>
	private bool 										bGridScaleAnimation; // is scaling happening or not
	
	/// <summary>
	/// The setter lets other code change which close branch Update takes.
	/// </summary>
	public TypeDefine.ePOPUPTYPE EType
	{
		get
		{
			return eType;
		}
		set
		{
			eType = value;
		}
	}
	
	// Getters
	public TypeDefine.ePOPUPSTATE EState
	{
		get
		{
			return eState;
		}
	}
	
	/// <summary>
	/// A popup with scoreLogic becomes the in-game stats popup, one named "Popup" becomes the
	/// world-map preview starting SHOWLITTLE so OnStageButtonPressed accepts presses, and any other
	/// stays hidden and regular.
	/// </summary>
	public void Start()
	{
		// Startup
		//
		eState = TypeDefine.ePOPUPSTATE.ePOPUPSTATE_HIDDEN;
		eType = TypeDefine.ePOPUPTYPE.ePOPUPTYPE_REGULAR;
		animator = GetComponent<Animator>();
		
		animBoolID = Animator.StringToHash("ShowLittle");
		animcompleteBoolID = Animator.StringToHash("ShowComplete");
		stayLittleID = Animator.StringToHash("StayLittle");
		if (scoreLogic != null)
		{
			InitStageStatsPopup();
		}
		else if (transform.name.Equals("Popup"))
		{
			// This popup is used in worldmap to show map data..
			this.eType = TypeDefine.ePOPUPTYPE.ePOPUPTYPE_STAGEPREVIEW;
			this.eState = TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOWLITTLE;
		}
		this.bGridScaleAnimation = true; // Grids are scaled at the start of popup so set the animation as True.
		this.gridOriginalScale = new Vector3(0,0,0); 
		this.swipeScaler = 1;
		// Integer division happens before the float conversion; a 1080 px wide screen gives 216.
		this.dragDistance = Screen.width / 5; 
	}

	/// <summary>
	/// Grows the grid from zero to fTargetScale times its starting scale over 0.25 s; with start
	/// scale 1 and target 0.5, at 0.1 s the ratio is 0.4 and the scale 0.2. The exact final scale
	/// is then set and cached as the base for ScaleGrid, and bGridScaleAnimation is cleared so
	/// swipe easing may resume.
	/// </summary>
	private IEnumerator ScaleGridToTarget(float fTargetScale, Grid g)
	{
		float	fScaledTime = 0.0f;
		Vector3 vOriginalScale = g.gameObject.transform.localScale;

		while (fScaledTime <= 0.25f)
		{
			fScaledTime += Time.deltaTime;
			float fTimeRatio = fScaledTime / 0.25f;
			fTimeRatio = Mathf.Clamp(fTimeRatio,0.0f,1.0f);
			Vector3 vNewScale = vOriginalScale;
			vNewScale.x = vOriginalScale.x * fTargetScale * fTimeRatio;
			vNewScale.y = vOriginalScale.y * fTargetScale * fTimeRatio;
			vNewScale.z = vOriginalScale.z * fTargetScale * fTimeRatio;
			// A destroyed Unity object compares equal to null, so a grid removed mid-animation is
			// not written to.
			if (g != null)
			{
				g.gameObject.transform.localScale = vNewScale;
			}
			
			yield return null;
		}
		if (g != null)
		{
			Vector3 vFinalScale = vOriginalScale * fTargetScale;
			g.gameObject.transform.localScale = vFinalScale;			
			this.gridOriginalScale = g.gameObject.transform.localScale; // Cache the original grid scale so we know what to scale from when scaling it
		}
		this.bGridScaleAnimation = false;
		yield return null;
	}
	
	public void Update()
	{
		// Clicks are ignored entirely while GameManager reports an ad showing.
		if (Input.GetMouseButtonDown(0) && GameManager.Instance.IsAdShowing())
			return;

		if (currentGrid != null)
		{
			// Called every frame, but ScaleGridToFit acts only once per grid, after it has loaded
			// and is visible.
			ScaleGridToFit();
		}	    		
		
		if (eType == TypeDefine.ePOPUPTYPE.ePOPUPTYPE_GAME)
		{
			if (scoreLogic != null)
			{
				// The game stats text is refreshed every frame from scoreLogic.
				UpdateGamePopupMoves(scoreLogic.GetMoves());
				UpdateGamePopupTime(((int)scoreLogic.GetElapsedTimeInSeconds()));
			}
		}
		
		// Regular popup, has 2 states: open or not open
		if (eState == TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOW)
		{
			if (Input.GetMouseButtonDown(0))
			{
				if (GameManager.Instance.IsAdShowing())
					return;

				RectTransform rectTransform = this.GetComponent<RectTransform>();
				if (	RectTransformUtility.RectangleContainsScreenPoint(rectTransform, 
				                                                          Input.mousePosition, 
				                                                          this.cameraInUse) == false)
				{
					bPopupClose = true;
				}
			}		
		
			if (Input.GetMouseButtonUp(0) && bPopupClose == true)  // exit popup only if player first clicked outside of popup and now ended touch outside also. Player must end touch this way.
			{
				RectTransform rectTransform = this.GetComponent<RectTransform>();
				if (rectTransform != null)
				{
					Vector3 vMousePosition = Input.mousePosition;
					// Any release clears the flag, so the next close needs a fresh press outside.
					this.bPopupClose = false;
					if (	RectTransformUtility.RectangleContainsScreenPoint(rectTransform, 
					                                                          vMousePosition, 
					                                                          this.cameraInUse) == false)
					{
						if (eType == TypeDefine.ePOPUPTYPE.ePOPUPTYPE_STAGEPREVIEW)
						{
							CloseStagePopup();
						}
						else if (eType == TypeDefine.ePOPUPTYPE.ePOPUPTYPE_GAME)
						{
							// A release over the shop button, which lies outside the popup's rect,
							// must not leave the game.
							bool bIgnoreClose = false;
							if (shopButton != null)
							{
								RectTransform shopRT = shopButton.GetComponent<RectTransform>();
								if (RectTransformUtility.RectangleContainsScreenPoint(shopRT, vMousePosition, this.cameraInUse)) 
								{
									bIgnoreClose = true;
								}
							}

							if (scoreLogic != null && bIgnoreClose == false) // if clicked outside of game stats popup
							{
								Grid g = scoreLogic.GetComponent<Grid>();
								// Closing the game stats popup sends the player back to the world
								// map through the grid.
								g.OnWorldMap();
							}
						}
						else if (eType == TypeDefine.ePOPUPTYPE.ePOPUPTYPE_DIALOG)
						{
							CloseDialog();
						}
						else if (eType == TypeDefine.ePOPUPTYPE.ePOPUPTYPE_ERROR)
						{
							CloseErrorDialog();
						}
						else if (eType == TypeDefine.ePOPUPTYPE.ePOPUPTYPE_SETTINGS)
						{
							HandleSettingsClose();
						}
						else if (eType == TypeDefine.ePOPUPTYPE.ePOPUPTYPE_SHOP)
						{
							HandleShopClose();
						}
						else
						{
							// Types without their own branch, such as REGULAR, just hide.
							this.HidePopup();
						}
					}
				}
			}
		
			// Runs only in SHOW state because it sits inside this block; it also checks the
			// preview type itself.
			HandleSwipe();
		}
	}
	
	/// <summary>
	/// Hides the preview and plays the close animation on the stage button it was opened from.
	/// </summary>
	public void CloseStagePopup()
	{
		HideStagePopup();
		
		if (this.lastUsedMapData != null)
		{
			this.lastUsedMapData.grid.AnimateButtonClose(this.lastUsedMapData.buttongridIndex);
		}
	}

	/// <summary>
	/// The ButtonHandler's assigned references tell world-map context from in-game context. If the
	/// type is not SHOP nothing is closed, but GamePaused is still cleared.
	/// </summary>
	public void HandleShopClose()
	{
		if (this.eType == TypeDefine.ePOPUPTYPE.ePOPUPTYPE_SHOP)
		{
			if (GameManager.Instance.GetCurrentState() == TypeDefine.eCURRENTSTATE.eCURRENTSTATE_MAIN)
			{
				
			}
			
			ButtonHandler gridHandler = this.GetComponent<ButtonHandler>();
			if (gridHandler != null)
			{
				if (gridHandler.settingsLogic != null && gridHandler.previewLogic != null) // on the worldmap
				{
					gridHandler.OnWorldMapSettingsClosed();
				}
				else if (gridHandler.settingsLogic != null && gridHandler.gameLogic != null) // on the map
				{
					gridHandler.OnGameSettingsClosed();
				}
				else
				{
					this.HidePopup();
				}
			}
			else
			{
				this.HidePopup();
			}
		}		
		GameManager.Instance.GamePaused = false;
	}

	/// <summary>
	/// buttonGrid being set means the world map and gridToUse means a game; only when neither is
	/// set does the popup hide itself, and a missing ButtonHandler means nothing closes.
	/// </summary>
	public void HandleSettingsClose()
	{
		if (GameManager.Instance.GetCurrentState() == TypeDefine.eCURRENTSTATE.eCURRENTSTATE_MAIN)
		{
			
		}
		
		if (buttonGrid != null)
		{
			ButtonHandler gridHandler = this.buttonGrid.GetComponent<ButtonHandler>();
			if (gridHandler != null)
			{
				gridHandler.OnWorldMapSettingsClosed();
			}
		}
		else if (gridToUse != null)
		{
			ButtonHandler g = this.gridToUse.GetComponent<ButtonHandler>();
			if (g != null)
			{
				g.OnGameSettingsClosed();
			}
		}
		else
		{
			this.HidePopup();
		}
		
	}
	
	/// <summary>
	/// Searches all active GameObjects for the first one named "StarContainer" on every call; a
	/// starNumber outside 1 to 3 plays nothing.
	/// </summary>
	public void PlayStarAnimation(int starNumber)
	{
		Animator a = null;

		foreach (GameObject g in FindObjectsOfType<GameObject>()) 
		{
			if (g.name.Equals("StarContainer"))
			{
				a = g.GetComponent<Animator>();
				break;
			}
		}
		
		if (a != null)
		{
			switch (starNumber)
			{
				case 1:
				{
					a.Play("Star1Completed");
					break;
				}
				
				case 2:
				{
					a.Play("Star2Completed");
					break;
				}
				
				case 3:
				{
					a.Play("Star3Completed");
					break;
				}
			}
		}						
	}
	
	/// <summary>
	/// Moves the preview to full SHOW so outside clicks and swipes start working; it does nothing
	/// without a preview grid.
	/// </summary>
	public void ShowPreviewGrid()
	{
		if (currentGrid != null)
		{
			this.eState = TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOW;
			currentGrid.ShowAllElements();
		}
	}
	
	/// <summary>
	/// Instantiates the gridToUse prefab at previewTransform with tilt updates and origin use off.
	/// bHide makes it start hidden so ScaleGridToFit waits until it is shown. It overwrites
	/// currentGrid, so callers destroy the old grid first or refuse while one exists.
	/// </summary>
	private void LoadGameSceneAdditional(bool bHide)
	{
		Grid newGrid = Instantiate(gridToUse, previewTransform.position, previewTransform.rotation) as Grid;
		newGrid.BUpdateGridTilt = false;
		newGrid.vOrigo = previewTransform.position;
		newGrid.bUseOrigo = false;
		
		if (bHide)
		{
			newGrid.BHideGrid = true;
		}
		
		this.currentGrid = newGrid;
	}
	
	public void OpenMenuExitConfirmationPopup()
	{
		// Yes quits the application and No only closes the dialog.
		Action action = new Action(Application.Quit);
		OpenDialog("Are you sure you want to exit the game?", action, null); 
	}

	public void OpenGameExitConfirmPopup()
	{
		Grid grid = this.gridToUse;
		
		if (grid != null)
		{
			Action action = new Action(grid.OnWorldMap);
			// A finished game returns to the world map at once, with no question asked.
			if (grid.BWin == true || grid.BLose == true)
			{
				action.Invoke();
			}
			else
			{
				OpenDialog("Go back to world map?", action, null);
			}
		}
	}

	/// <summary>
	/// Opens the popup as a dialog. The local animBoolID shadows the field and targets the "Open"
	/// parameter. Old listeners are removed so a reused dialog never fires earlier callbacks. The
	/// caller's action is added before CloseDialog, so it runs first.
	/// </summary>
	private void OpenDialog(string text, Action yesFunc, Action noFunc)
	{
		int animBoolID = Animator.StringToHash("Open");
		animator.SetBool(animBoolID, true);
		this.eState = TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOW;
		this.eType = TypeDefine.ePOPUPTYPE.ePOPUPTYPE_DIALOG;
		AudioManager.Instance.PlaySound(AudioManager.eGAME_SOUND.GAME_SOUND_ALERT);

		// Set dialog text.
		foreach(Text g in GetComponentsInChildren<Text>())
		{
			if (g.name.Equals("DialogText"))
			{
				g.text = text;
			}
		}
		
		// Listeners are rewired only when both buttons are assigned.
		if (this.dialogNo != null && this.dialogYes != null)
		{
			dialogYes.onClick.RemoveAllListeners();
			dialogNo.onClick.RemoveAllListeners();
				
			if (yesFunc != null)
			{
				dialogYes.onClick.AddListener(delegate {
					yesFunc.Invoke();
				});
			}
			if (noFunc != null)
			{
				dialogNo.onClick.AddListener(delegate {
					noFunc.Invoke();
				});
			}		
			
			// Same for all
			dialogYes.onClick.AddListener(delegate {
				this.CloseDialog();
			});
			dialogNo.onClick.AddListener(delegate {
				this.CloseDialog();
			});
		}
		DisableButtons();
	}
	
	/// <summary>
	/// Returns to hidden and re-enables the disabled buttons; eType keeps its DIALOG or ERROR
	/// value.
	/// </summary>
	private void CloseDialog()
	{
		int animBoolID = Animator.StringToHash("Open");
		animator.SetBool(animBoolID, false);
		this.eState = TypeDefine.ePOPUPSTATE.ePOPUPSTATE_HIDDEN;
		EnableButtons();
	}
	
	/// <summary>
	/// Like OpenDialog but only the Yes button is rewired; it plays no sound and leaves
	/// arrButtonsDisable enabled.
	/// </summary>
	public void OpenErrorDialog(string text, Action confirmFunc)
	{
		int animBoolID = Animator.StringToHash("Open");
		animator.SetBool(animBoolID, true);
		this.eState = TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOW;
		this.eType = TypeDefine.ePOPUPTYPE.ePOPUPTYPE_ERROR;

		// Set dialog text.
		foreach(Text g in GetComponentsInChildren<Text>())
		{
			if (g.name.Equals("DialogText"))
			{
				g.text = text;
			}
		}
		
		if (this.dialogYes != null)				
		{
				dialogYes.onClick.RemoveAllListeners();
				
				if (confirmFunc != null)
				{
					dialogYes.onClick.AddListener(delegate {
						confirmFunc.Invoke();
					});	
				}
				
			dialogYes.onClick.AddListener(delegate {
				this.CloseDialog();
			});
		}
	}
	
	private void CloseErrorDialog()
	{
		CloseDialog();
	}
	
	private void LoadGameSceneAdditional()
	{
		LoadGameSceneAdditional(false);
	}
	
	public void OnPreviousPreviewMap()
	{
		// Get next in wmanager
		int iCurrentWorldID = GameManager.Instance.CurrentWorldID;
		// Steps back one map with wraparound: index 0 in a world of 5 maps becomes 4.
		int iCurrentMapIndex = GameManager.Instance.Wmanager.GetWorldMapIndex(iCurrentWorldID, this.lastUsedMapData.mapID);
		iCurrentMapIndex -= 1;
		
		if (iCurrentMapIndex < 0 )
		{
			iCurrentMapIndex = GameManager.Instance.Wmanager.GetWorldMapAmount(iCurrentWorldID) - 1;
		}

		string mapID = GameManager.Instance.Wmanager.GetMapID(GameManager.Instance.CurrentWorldID, iCurrentMapIndex);
				
		// Is the next map unlocked?
		MapObject m = GameManager.Instance.Wmanager.GetMap(mapID);
		if (m != null)
		{
			// A locked map becomes lastUsedMapData and the method calls itself, so it keeps
			// stepping back until it reaches an unlocked map or one GetMap cannot find.
			if (m.StarAmountToUnlock > GameManager.Instance.Wmanager.ITotalStarAmount)
			{
				if (this.lastUsedMapData != null)
				{
					this.lastUsedMapData.grid.AnimateButtonClose(this.lastUsedMapData.buttongridIndex);
				}
				
				this.lastUsedMapData = this.buttonGrid.GetMapDataFromMapID(mapID);
				this.OnPreviousPreviewMap(); // call self to find next map
				return;
			}
		}
		
		AudioManager.Instance.PlaySound(AudioManager.eGAME_SOUND.GAME_SOUND_SWIPE);
		HandlePreviewReload(mapID);
	}
	
	/// <summary>
	/// Steps forward one map with wraparound, so index 4 of 5 becomes 0, skipping locked maps by
	/// recursion as OnPreviousPreviewMap does. It needs lastUsedMapData and buttonGrid, and plays
	/// no swipe sound.
	/// </summary>
	public void OnNextPreviewMap()
	{
		if (this.lastUsedMapData != null)
		{
			if (this.buttonGrid != null)
			{			
			// Get next in wmanager
			int iCurrentWorldID = GameManager.Instance.CurrentWorldID;
			int iCurrentMapIndex = GameManager.Instance.Wmanager.GetWorldMapIndex(iCurrentWorldID, this.lastUsedMapData.mapID);
			iCurrentMapIndex += 1;
			
			if (iCurrentMapIndex == GameManager.Instance.Wmanager.GetWorldMapAmount(iCurrentWorldID))
				{
					iCurrentMapIndex = 0;
				}

				string mapID = GameManager.Instance.Wmanager.GetMapID(GameManager.Instance.CurrentWorldID, iCurrentMapIndex);
				
				// Is the next map unlocked?
				MapObject m = GameManager.Instance.Wmanager.GetMap(mapID);
				if (m != null)
				{
					if (m.StarAmountToUnlock > GameManager.Instance.Wmanager.ITotalStarAmount)
					{
						if (this.lastUsedMapData != null)
						{
							this.lastUsedMapData.grid.AnimateButtonClose(this.lastUsedMapData.buttongridIndex);
						}
						
						this.lastUsedMapData = this.buttonGrid.GetMapDataFromMapID(mapID);
						this.OnNextPreviewMap(); // call self to find next map
						return;
					}
				}
				
				HandlePreviewReload(mapID);
			}
		}
	}
	
	/// <summary>
	/// Order matters: the old button closes, GridLogic's index is updated before the new grid is
	/// instantiated, popup data refreshes, and the old grid is destroyed before a visible one is
	/// created. swipeScaler resets to full size, and the animation flag holds back easing until the
	/// fit finishes.
	/// </summary>
	private void HandlePreviewReload(string mapID)
	{
		if (this.lastUsedMapData != null)
		{
			this.lastUsedMapData.grid.AnimateButtonClose(this.lastUsedMapData.buttongridIndex);
		}
		GridLogic.UpdateIndexByMapId(mapID);
		
		this.lastUsedMapData = this.buttonGrid.GetMapDataFromMapID(mapID);
		if (this.lastUsedMapData != null)
		{
			this.lastUsedMapData.grid.AnimateButtonOpen(this.lastUsedMapData.buttongridIndex);
		}
		InitPopupData(this.lastUsedMapData);
		this.DestroyPreviewGrid();
		this.LoadGameSceneAdditional();

		this.swipeScaler = 1;
		this.bGridScaleAnimation = true;
	}
	
	/// <summary>
	/// Ignored while a preview grid exists or the popup is not SHOWLITTLE; a map needing more stars
	/// than the player's total only plays the button sound.
	/// </summary>
	public void OnStageButtonPressed(MapData mapData)
	{
		AudioManager.Instance.PlayButtonSound();

		// If another popup is opening, do not activate anything on buttongrid
		if ((currentGrid != null) || (this.eState != TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOWLITTLE))  
		{
			return;
		}
		
		if (mapData.starsRequired <= GameManager.Instance.Wmanager.ITotalStarAmount)
		{
			// GridLogic.IIndex is set before ShowStagePreviewPopup instantiates the grid.
			GridLogic.IIndex = LogicDB.GetMapArrayIndex(mapData.mapID);
			InitPopupData(mapData);
			ShowStagePreviewPopup();
			mapData.grid.AnimateButtonOpen(mapData.buttongridIndex);
			this.lastUsedMapData = mapData;
		}
	}
	
	/// <summary>
	/// With null mapData or no saved progress, the popup shows zero stars and level 0.
	/// </summary>
	private void InitPopupData(MapData mapData)
	{
		int iCollectedStars = 0;
		int iLocalMapNumber = 0;
		
		if (mapData != null)
		{
			ProgressData progData = CompletionLogic.GetPlayerProgress(mapData.mapID);
			if (progData != null)
			{
				iCollectedStars = progData.stars;
			}
			
			MapObject map = GameManager.Instance.Wmanager.GetMap(mapData.mapID);
			if (map != null)
			{
				iLocalMapNumber = map.LocalMapNumber;
			}
		}
		SetStagePopupStarsAndLevel(iCollectedStars, iLocalMapNumber);
			
		PopupAnimations popupAnim = GetComponent<PopupAnimations>();
		if (popupAnim != null)
		{
			popupAnim.SetMapData(mapData);
			popupAnim.SetOwnScore();
		}
	}
	
	/// <summary>
	/// State stays SHOWLITTLE here; ShowPreviewGrid later sets SHOW. The grid is created hidden and
	/// SwitchToMapView schedules ShowGrid.
	/// </summary>
	private void ShowStagePreviewPopup()
	{
		DisableButtons();
		animator.SetBool(this.animBoolID, true);
		this.eType = TypeDefine.ePOPUPTYPE.ePOPUPTYPE_STAGEPREVIEW;
		LoadGameSceneAdditional(true);
		SwitchToMapView();		
	}	

	public void ShowStageClearPopup()
	{		
		DisableButtons();
		animator.SetBool(this.animBoolID, true);
		this.eState = TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOW;
	}
	
	public void ShowStageFailedPopup()
	{
		// Deactivates every active object named "StageClear" before showing the failure content.
		foreach(Transform t in FindObjectsOfType<Transform>()) 
		{
			if (t.name.Equals("StageClear"))
			{
				t.gameObject.SetActive (false);
			}
		}

		if (this.stageFailed != null)
		{
			this.stageFailed.SetActive(true);
			Animator a = this.stageFailed.GetComponent<Animator>();
			if (a != null)
			{
				a.Play("LoseAnim");
			}
		}

		DisableButtons();
		animator.SetBool(this.animBoolID, true);
		this.eState = TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOW;
	}
	
	/// <summary>
	/// Returns the popup to SHOWLITTLE and re-enables the buttons.
	/// </summary>
	public void HideStageClearPopup()
	{
		EnableButtons();
		animator.SetBool(this.animBoolID, false);
		this.eState = TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOWLITTLE;
	}
	
	/// <summary>
	/// Splits seconds by repeatedly subtracting 60 and zero-pads each part; 125 gives "02:05".
	/// </summary>
	public void UpdateGamePopupTime(int seconds)
	{
		if (eType == TypeDefine.ePOPUPTYPE.ePOPUPTYPE_GAME)
		{
			foreach(Text g in GetComponentsInChildren<Text>())
			{
				if (g.name.Equals("TimeAmount"))
				{
					int minutes = 0;
					while (seconds >= 60)
					{
						minutes++;
						seconds -= 60; 
					}
					string m = minutes.ToString();
					if (minutes < 10)
					{
						m = "0" + minutes.ToString();
					}
					string s = seconds.ToString();
					if (seconds < 10)
					{
						s = "0" + seconds.ToString();
					}
					g.text = m + ":" + s;
					break;
				}
			}
		}
	}
	
	public void UpdateGamePopupMoves(int moves)
	{
		if (eType == TypeDefine.ePOPUPTYPE.ePOPUPTYPE_GAME)
		{
			foreach(Text g in GetComponentsInChildren<Text>())
			{
				if (g.name.Equals("MovesAmount"))
				{
					g.text = moves.ToString();
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Shows the total minus the amount being added, then rolls it up; negative amounts are treated
	/// as 0.
	/// </summary>
	public void StartTotalScoreAnimation(int amountToAdd)
	{
		if (amountToAdd < 0)
		{
			amountToAdd = 0;
		}

		this.SetGameTotalScores(CompletionLogic.GetTotalScore().Get() - amountToAdd);
		StartCoroutine(RollTheTotalScores(amountToAdd));
	}

	/// <summary>
	/// Over 2 s shows base plus amount times the elapsed fraction; base 1000 and amount 200 show
	/// 1050 after 0.5 s, and the value is capped at the target before the loop ends.
	/// </summary>
	private IEnumerator RollTheTotalScores(int amountToAdd)
	{
		// For roll operations
		float fMaxTime = 2.0f;
		float fScoreScrollTime = fMaxTime;
		int basescore = CompletionLogic.GetTotalScore().Get() - amountToAdd;
		int target = (basescore + amountToAdd);
		int currentscore = 0;
		
		while (currentscore < target)
		{
			fScoreScrollTime -= Time.deltaTime;
			currentscore = basescore + (int)(((amountToAdd)) * (1 - (fScoreScrollTime / fMaxTime)));
			if (currentscore > target)
			{
				currentscore = target;
			}
			
			this.SetGameTotalScores(currentscore);
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Writes the score to both the shadow text and the main text, and only for the GAME type.
	/// </summary>
	private void SetGameTotalScores(int score)
	{
		if (eType == TypeDefine.ePOPUPTYPE.ePOPUPTYPE_GAME)
		{
			foreach(Text g in GetComponentsInChildren<Text>())
			{
				if (g.name.Equals("TotalScoreShadow") || g.name.Equals("TotalScoreAmount"))
				{
					g.text = score.ToString();
				}
			}
		}
	}
	
	/// <summary>
	/// Adds to the number already displayed; int.Parse throws FormatException if the text is not an
	/// integer.
	/// </summary>
	private void UpdateGameTotalScores(int scoreToAdd)
	{
		if (eType == TypeDefine.ePOPUPTYPE.ePOPUPTYPE_GAME)
		{
			foreach(Text t in GetComponentsInChildren<Text>())
			{
				if (t.name.Equals("TotalScoreShadow") || t.name.Equals("TotalScoreAmount"))
				{
					int iTotalScores = int.Parse(t.text);
					iTotalScores += scoreToAdd;
					t.text = iTotalScores.ToString();
				}
			}
		}
	}
	
	/// <summary>
	/// Starts the score roll, which ends by playing the star animation for the given star count.
	/// </summary>
	public void StartScoreAnimation(int scores, int stars)
	{
		StartCoroutine(RollTheScores(scores, stars));
	}
	
	public void UpdateGamePopupScores(int scores)
	{
		if (eType == TypeDefine.ePOPUPTYPE.ePOPUPTYPE_GAME)
		{
			foreach(Text t in GetComponentsInChildren<Text>())
			{
				if (t.name.Equals("ScoreShadow") || t.name.Equals("ScoreAmount"))
				{
					t.text = scores.ToString();
				}
			}
		}
	}
	
	/// <summary>
	/// Counts from 0 to scoreAmount over 2 s, then pulses both score texts, then plays the star
	/// animation. With a scoreAmount of 0 the count is skipped and the text is left unchanged.
	/// </summary>
	private IEnumerator RollTheScores(int scoreAmount, int stars)
	{
		int iCurrentScore = 0;
		// For roll operations
		float fMaxTime = 2.0f;
		float fScoreScrollTime = fMaxTime;
		while (iCurrentScore < scoreAmount)
		{
			// Update total score
			fScoreScrollTime -= Time.deltaTime;
			iCurrentScore = (int)(((scoreAmount)) * (1 - (fScoreScrollTime / fMaxTime)));
			if (iCurrentScore > scoreAmount)
			{
				iCurrentScore = scoreAmount;
			}
			
			this.UpdateGamePopupScores(iCurrentScore);
			yield return null;
		}
		
		// Do score animation :)
		//
		float fProgress = 0.0f;
		Text shadowText = null;
		Text scoreText = null;
		foreach(Text t in GetComponentsInChildren<Text>())
		{
			if (t.name.Equals("ScoreShadow"))
			{
				shadowText = t;
			}
			else if (t.name.Equals("ScoreAmount"))
			{
				scoreText = t;
			}
		}
		float fscaleAmount = 0.25f;
		if (shadowText != null && scoreText != null)
		{
			// The pulse lasts about a third of a second because progress grows at 3 per second.
			while (fProgress < 1.0f)
			{
				fProgress += Time.deltaTime * 3.0f; // scale time so one animation does 1pi, not 2pi like before (rising and lowering back)
				if (fProgress > 1.0f)
				{
					fProgress = 1.0f;
				}
				float newScale = 1.0f + (fscaleAmount * Mathf.Sin((float)(Math.PI * fProgress))); // fscaleAmount scales up and back down ->  1.0f => 1 + fscaleAmount => 1.0f
				Vector3 vScale = new Vector3(newScale, newScale, newScale);
				shadowText.transform.localScale = vScale;
				scoreText.transform.localScale = vScale;
				yield return null;
			}
		}
		
		// Plays even when the score texts were not found.
		PlayStarAnimation(stars);
		yield break;
	}
	
	/// <summary>
	/// Marks this popup as the in-game stats popup in its little state.
	/// </summary>
	public void InitStageStatsPopup()
	{
		eType = TypeDefine.ePOPUPTYPE.ePOPUPTYPE_GAME;
		this.eState = TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOWLITTLE;
	}
	
	/// <summary>
	/// Star images named Star1 to Star3 get the completed sprite up to istars; 2 fills Star1 and
	/// Star2 and empties Star3. The level number's effect clip restarts from time 0 on every call.
	/// </summary>
	private void SetStagePopupStarsAndLevel(int istars, int ilevel)
	{
		// Set stars.
		foreach(Image i in GetComponentsInChildren<Image>())
		{
			if (	(i.name.Equals("Star1") && istars >= 1) ||
			    	(i.name.Equals("Star2") && istars >= 2) ||
			    	(i.name.Equals("Star3") && istars >= 3))
			{
				i.sprite = completedStarSprite;
			}
			else if (i.name.Equals("Star1") || i.name.Equals("Star2") || i.name.Equals("Star3"))
			{
				i.sprite = noncompletedStarSprite;
			}
		}
		// Set Level
		foreach (Text t in GetComponentsInChildren<Text>())
		{
			if (t.name.Equals("Levelnumber"))
			{
				t.text = ilevel.ToString();
				Animator a = t.GetComponent<Animator>();
				if (a != null)
				{
					a.Play("LevelNumberEffect", -1, 0.0f);
				}
			}
		}
	}
	
	/// <summary>
	/// Does nothing when already SHOWLITTLE, so a repeated close neither replays animations nor
	/// destroys anything.
	/// </summary>
	public void HideStagePopup()
	{
		if (this.eState == TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOWLITTLE)
		{
			return;
		}
		animator.SetBool(this.animBoolID, false);
		animator.SetBool(this.stayLittleID, true);
		this.eState = TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOWLITTLE;
		EnableButtons();
		DestroyPreviewGrid();
	}
	
	/// <summary>
	/// Clearing bScaleDone lets the next preview grid be fitted.
	/// </summary>
	private void DestroyPreviewGrid()
	{
		Grid g = this.currentGrid;
		if (g != null)
		{
			Destroy(g.gameObject);
			this.currentGrid = null;
			this.bScaleDone = false;
		}
	}
	
	/// <summary>
	/// Target scale is 0.875 minus a tenth of board cells divided by 3, clamped to 0.35 to 1. A 2x3
	/// board gives 0.675, and a 5x5 board gives about 0.04, clamped to 0.35. The grid is placed at
	/// the popup's fixed pivot first.
	/// </summary>
	private void ScaleGridToFit()
	{	
		Grid g = this.currentGrid;
		if (g.BAllLoaded == true && (this.bScaleDone == false) && (g.BGridHidden == false))
		{
			this.bScaleDone = true;
			LevelDef ld = GridLogic.GetLevelDefinitions();
			
			// This is the popups pivotpoint.
			Vector3 gridPos = new Vector3(
				0.0f, 
				2.4f, 
				-0.35f);
				
			g.gameObject.transform.position = gridPos;
			
			float fscaleAmount = 0.875f - ((ld.BoardDimensions.x * ld.BoardDimensions.y) / 3.0f) * 0.1f;
			fscaleAmount = Mathf.Clamp(fscaleAmount, 0.35f, 1.0f);
			g.ScaleParticles(fscaleAmount);
			
			StartCoroutine(ScaleGridToTarget(fscaleAmount, g));
		}
	}
	
	// Scale the grid when swiping left or right
	private void ScaleGrid(float fDesiredScale)
	{
		Grid g = this.currentGrid;
		if (g != null)
		{
			Vector3 vScale = gridOriginalScale;
					
			// DESCALE
			//vScale is the original scale
			Vector3 vNewScale = vScale;
			vNewScale.x = vScale.x*fDesiredScale;
			vNewScale.y = vScale.y*fDesiredScale;
			vNewScale.z = vScale.z*fDesiredScale;
			
			g.gameObject.transform.localScale = vNewScale;
			
			// This is the popups pivotpoint.
			Vector3 gridPos = new Vector3(
				0.0f, 
				2.4f, 
				-0.35f);
			
			gridPos.x += Mathf.Sin((Mathf.PI / 2) * (1 - fDesiredScale)) * Mathf.Sign(this.lp.x - this.fp.x) * 0.8f;
			g.gameObject.transform.position = gridPos; 
			g.gameObject.transform.localEulerAngles = new Vector3(0, 0, -Mathf.Sign(lp.x - fp.x) * (1 - fDesiredScale) * 90.0f);
		}
	}

	/// <summary>
	/// Fully opens the popup and disables the listed buttons.
	/// </summary>
	public void ShowPopup()
	{
		DisableButtons();
		this.eState = TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOW;
		animator.SetBool(animcompleteBoolID, true);
	}
	
	/// <summary>
	/// From SHOW both show bools are cleared; from SHOWLITTLE the hide-little clip plays. Every
	/// path ends HIDDEN with the buttons re-enabled.
	/// </summary>
	public void HidePopup()
	{
		if (this.eState == TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOW)
		{
			animator.SetBool(animcompleteBoolID, false);
			animator.SetBool(animBoolID, false);
		}
		else if (this.eState == TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOWLITTLE)
		{
			this.PlayPopupAnimation("PopupAnimationHideLittle");
		}

		this.eState = TypeDefine.ePOPUPSTATE.ePOPUPSTATE_HIDDEN;
		EnableButtons();
	}
	
	/// <summary>
	/// Disabling the Button component stops its interaction while it stays visible.
	/// </summary>
	private void DisableButtons()
	{
		foreach(Button b in this.arrButtonsDisable)
		{
			if (b != null)
			{
				b.enabled = false;
			}

		}
	}
	
	private void EnableButtons()
	{
		foreach(Button b in this.arrButtonsDisable)
		{
			if (b != null)
			{
				b.enabled = true;
			}
		}
	}

	/// <summary>
	/// Puts the popup in SHOWLITTLE and plays the show-little clip.
	/// </summary>
	public void ShowLittlePopup()
	{
		this.eState = TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOWLITTLE;
		this.PlayPopupAnimation("PopupAnimationShowLittle");
	}
	
	private void PlayPopupAnimation(string animation)
	{
		if (this.animator != null)
		{
			this.animator.Play(animation);
		}
	}
	
	/// <summary>
	/// Grid elements are hidden only when a PopupAnimations component exists.
	/// </summary>
	public void SwitchToHighscore()
	{
		PopupAnimations popupAnim = GetComponent<PopupAnimations>();
		if (popupAnim != null)
		{
			popupAnim.SwitchToHighScores();
			if (this.currentGrid != null)
			{
				this.currentGrid.HideAllElements();
			}
		}
	}
	
	public void SwitchToMapView()
	{
		PopupAnimations popupAnim = GetComponent<PopupAnimations>();
		if (popupAnim != null)
		{
			popupAnim.SwitchToMapView();
		
			if (this.currentGrid != null)
			{
				// Invoke looks the method up by name, so renaming ShowGrid stops it from being
				// called without a compile error.
				this.Invoke("ShowGrid", 0.3f);
				this.bGridScaleAnimation = true;
			}
		}
	}

	private void ShowGrid()
	{
		if (this.currentGrid != null)
		{
			this.currentGrid.ShowAllElements();
		}
	}

	// Swiping handling function
	private void HandleSwipe()
	{
		// Check if touch is started outside StageClear popups rect
		//
		// For only GameStagePreviewPopup
		if (this.eState == TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOW && this.eType == TypeDefine.ePOPUPTYPE.ePOPUPTYPE_STAGEPREVIEW)  
		{
			if(this.bPopupClose == true)
			{
				return;
			}
			
			if (this.currentGrid != null && this.currentGrid.BGridHidden)
			{
				return;
			}
			
			// With no touches, the grid eases back at 3 per second, so 0.4 reaches 1 in 0.2 s, and
			// the PlayPanel button is re-enabled.
			if(Input.touchCount == 0 && !this.bGridScaleAnimation) 
			{
				this.swipeScaler += Time.deltaTime * 3.0f; 

				this.swipeScaler = Mathf.Clamp(this.swipeScaler,0.0f,1.0f);
				this.ScaleGrid(this.swipeScaler);

				foreach(Button b in GetComponentsInChildren<Button>())
				{
					if (b.name.Equals("PlayPanel"))
					{
						b.enabled = true;
					}
				}
			}
			else if (this.swipeScaler != 1.0f)
			{
				foreach(Button b in GetComponentsInChildren<Button>())
				{
					if (b.name.Equals("PlayPanel"))
					{
						b.enabled = false;
					}
				}
			}

			foreach(Touch t in Input.touches)
			{
				if(t.phase == TouchPhase.Began)
				{
					fp= t.position;            
					lp= t.position;
				}
				if(t.phase == TouchPhase.Moved)
				{
					lp = t.position;
					// Shrinks with horizontal drag: half of dragDistance gives 0.5, and
					// dragDistance or more gives 0.
					this.swipeScaler = 1.0f - Math.Abs(fp.x - lp.x) / this.dragDistance;
					this.swipeScaler = Mathf.Clamp(this.swipeScaler, 0.0f, 1.0f);
    				this.ScaleGrid(this.swipeScaler);
				}
				if(t.phase == TouchPhase.Ended)
				{
					lp = t.position;

					//Check if drag distance is greater than accepted minimum
					if(Mathf.Abs(lp.x - fp.x) > dragDistance && Mathf.Abs(lp.x - fp.x) > Mathf.Abs(lp.y - fp.y))
					{    
						//It's a drag
						if(lp.x > fp.x) 
						{
							this.OnPreviousPreviewMap();
						}
						else
						{
							this.OnNextPreviewMap();
						}
					}
				}								
			}
		}
	}
}
