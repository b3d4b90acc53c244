using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

// handles rendering, input, etc

public class Grid : MonoBehaviour {
	public GameObject[] playerPrefab;
	public GameObject tilePrefab;
	public GameObject blockPrefab;
	public GameObject[] goalPrefab;
	public GameObject[] teleportPrefab;
	public GameObject winPrefab;
	public GameObject losePrefab;
	public GameObject[] buttonPrefab;
	public GameObject[] blockwallPrefab;
	
	public GameObject gridShadowPrefab;
			
	public Camera GameCamera;
	
	public TutorialLogic tutorialLogic;
	
	public GameObject musicObject;
	public GameObject menuMusicObject;
	
	bool useTiltMovement;
	
	public int numberOfTiles = 10;	// this is actually derived from map data
	public float distanceBetweenTiles = 1f;
	public int tilesPerRow = 4;

	public Vector3 vOrigo;		// needed for Board editor, where the grid is moved
	
	private bool bWin = false;
	private bool bLose = false;	
	private string strSolve = string.Empty;
	private int iSolveIndex = 0;
	
	private bool bHintActivated = false;

    private GameEndAnimation endAnimator;

    public bool bUseOrigo = true;

	public float GetAcceleration()
	{
		return fAcceleration;
	}

    public bool BGridHidden
    {
        get { return bGridHidden; }
    }

    public bool BHideGrid
    {
        set { bHideGrid = value; }
    }
    public bool BAllLoaded
    {
        get { return bAllLoaded; }
    }

	public TypeDefine.eDIRECTION ELastDirection
	{
		get {return eLastDirection ;}
		set { eLastDirection = value; }

	}

	public bool IsHintActivated()
	{
		return bHintActivated;
	}
	
	public TypeDefine.eDIRECTION ActivateHint()
	{
		if (eNextDirection != TypeDefine.eDIRECTION.eDIRECTION_NONE)
		{
			bHintActivated = true;
		}
		return eNextDirection;		
	}

	private bool bHideGrid = false;
	private bool bGridHidden = false;
	private bool bAllLoaded = false;
	
	public bool BLose
	{
		get { return bLose; }
		set 
		{ 
			bLose = value; 
			if(bLose == true)
			{
				ScoreLogic sl = GetComponent<ScoreLogic>();
				if(sl != null)
				{
					sl.End();
				}
			}
		}
	}
	
	public bool BWin
	{
		get { return bWin; }
		set 
		{ 
			bWin = value; 
			if(bWin == true)
			{
				ScoreLogic sl = GetComponent<ScoreLogic>();			
				if(sl != null)
				{
					sl.End();
				}
			}
		}
	}
	
	public bool UseTiltMovement
	{
		get { return useTiltMovement; }
		set { useTiltMovement = value; }
	}

    private
    void SetMovementReady(bool newVal)
    {
        if(bMovementReady && !newVal)
        {
            // Remove frame rate clamp
            Application.targetFrameRate = -1;
        }
        else if(!bMovementReady && newVal)
        {
            // Clamp frame rate
            Application.targetFrameRate = 30;
        }
        bMovementReady = newVal;
    }

	public bool BMovementReady
	{
		get { return bMovementReady; }
		set { bMovementReady = value; }
	}
	
	public List<CoordinateObject> ArrBlocks
	{
		get { return arrBlocks; }		
	}
	
	public List<CoordinateObject> ArrTiles
	{
		get { return arrTiles; }		
	}
	
	public List<CoordinateObject> ArrPlayers
	{
		get { return arrPlayers; }		
	}
	
	public List<CoordinateObject> ArrGoals
	{
		get { return arrGoals; }		
	}
	
	public List<TeleportObject> ArrTeleports
	{
		get { return arrTeleports; }		
	}

    public int ZTiles
    {
        get { return zTiles;}
    }

    public int XTiles
    {
        get { return xTiles; }
    }
	
    // movement, collision handling etc
    int xTiles=1;
    int zTiles = 1;
    List<CoordinateObject> arrTiles=null;
    List<CoordinateObject> arrBlocks = null;
    List<CoordinateObject> arrPlayers = null;
    List<CoordinateObject> arrGoals = null;
    List<TeleportObject> arrTeleports = null;
	List<ButtonObject> arrButtons = null;
	List<BlockWallObject> arrBlockWalls = null;
    
	
	bool bMovementReady = true;
    
    float fAcceleration = 0f;
    TypeDefine.eDIRECTION eNextDirection = TypeDefine.eDIRECTION.eDIRECTION_NONE;
    TypeDefine.eDIRECTION eBufferedMovement = TypeDefine.eDIRECTION.eDIRECTION_NONE;

    float fBlockAngle = -3f;
	
	bool bUpdateGridTilt = true;


    Vector3 desiredNormal = new Vector3(0, 1, 0);
    Vector3 currentNormal = new Vector3(0, 1, 0);
    TypeDefine.eDIRECTION eLastDirection = TypeDefine.eDIRECTION.eDIRECTION_NONE;
    LevelDef CurrentLevelDef = null;
		
	
	public bool BUpdateGridTilt
	{
		get { return bUpdateGridTilt; }
		set { bUpdateGridTilt = value;}
	}

	// Use this for initialization
	void Start () {

        Screen.sleepTimeout =  SleepTimeout.NeverSleep;

        CurrentLevelDef = GridLogic.GetLevelDefinitions();

        GameManager.Instance.CurrentMapDef = CurrentLevelDef;
		GameManager.Instance.GamePaused = false;
		
        numberOfTiles = GridLogic.GetTotalTileCount(CurrentLevelDef);
        tilesPerRow = GridLogic.GetTileCountX(CurrentLevelDef);
        zTiles = GridLogic.GetTileCountY(CurrentLevelDef);
        xTiles = tilesPerRow;
        arrTiles	= new List<CoordinateObject>();
        arrBlocks	= new List<CoordinateObject>();
        arrPlayers	= new List<CoordinateObject>();
        arrGoals	= new List<CoordinateObject>();
		arrTeleports = new List<TeleportObject>();
		arrButtons = new List<ButtonObject>();
		arrBlockWalls = new List<BlockWallObject>();				

        currentNormal = new Vector3(0, 1, 0);
        desiredNormal = new Vector3(0, 1, 0);


        endAnimator = GetComponent<GameEndAnimation>();

        if (bUseOrigo)
            vOrigo.Set(0, 0.1f, 0);

			CreateTiles( CurrentLevelDef.Items );

        strSolve = CurrentLevelDef.ShortestSolution.Replace(" ", string.Empty);

        if (bHideGrid)
            HideAllElements();

        bool HasTutorial = false;
        if (tutorialLogic != null)
        {
            string DefName = CurrentLevelDef.Name;
            Debug.Log("def " + DefName + " " + CurrentLevelDef.StringId + ";" + CurrentLevelDef.StringId.Contains("4x4-Xd-Ba-*Bf"));
			if (DefName.Equals("Tutorial1"))
			{
				tutorialLogic.InitTutorial(1);
			}
			else if (DefName.Equals("Tutorial2"))
			{
				tutorialLogic.InitTutorial(2);
			}
			else if (DefName.Equals("Tutorial3"))
			{
				tutorialLogic.InitTutorial(3);
			}
			else if (DefName.Equals("Tutorial4"))
			{
				tutorialLogic.InitTutorial(4);
			}
			else if (DefName.Equals("Tutorial5"))
			{
				tutorialLogic.InitTutorial(5);
			}
			else if(HasTutorial && CurrentLevelDef.StringId.Equals("4x4-Xd-Ba-*Bf"))
			{
				tutorialLogic.InitTutorial(6);
			}
			else if(HasTutorial && CurrentLevelDef.StringId.Equals("3x5-Xac-Gb-Ce-*Gk-*Cf-W++es-W++fs"))
			{
				tutorialLogic.InitTutorial(7);
			}
			else if(HasTutorial && CurrentLevelDef.StringId.Equals("4x5-Xejms-Rd-Gh-*Gr-Trli+"))
			{
				tutorialLogic.InitTutorial(8);
			}
			else if(CurrentLevelDef.Name.Contains("Tutorial"))
			{
                tutorialLogic.SetTitleText("TutorialNumber not found");
            }
            else
            {
                tutorialLogic.SetTitleText("Leveldef does not contain Tutorial");
            }
        }

        // initial movement
        LogicDB.HintInfo hintInfo = RequestNextMove(TypeDefine.eDIRECTION.eDIRECTION_NONE);
        eNextDirection = hintInfo.direction;
        if (GameManager.Instance.GetShopManager() != null)
        {
            GameManager.Instance.GetShopManager().ResetItemUsage();
        }

		if (musicObject != null)
        {
            AudioManager.Instance.PlayAudio(musicObject, true);
        }
	}
	
	public bool IsStartAnimationRunning()
	{
		if(tutorialLogic != null)
		{
			if(tutorialLogic.ActionIndex == 0 || tutorialLogic.ActionIndex == 1)
			{
				if(tutorialLogic.ActiveTutorial == 1)
				{
					return true;
				}	
			}
		}
		
		return false;
	}

    void CreateTiles(List<GameBoardItem> arrItems )
    {
		int[] arrWorldMap = new int[ MeshCreator.ITotalTiles ];
        for (int i = 0; i < arrWorldMap.Length; i++)
        {
            arrWorldMap[i] = 0;
        }
			
		
		MeshCreator meshCreator = GetComponent<MeshCreator>();
		
		if(meshCreator != null)
		{
			meshCreator.Move(new Vector3(0.0f, -1.0f, 0.0f));
			meshCreator.Scale(new Vector3(2.0f, 0.0f, 2.0f));
		}
		
		
		float minX  = 10000f;
		float maxX = -10000f;
		float minZ = 10000f;
		float maxZ = -10000f;
				
		float xOffset = -(distanceBetweenTiles * XTiles) * 0.5f + ( 0.5f );
        float zOffset = -(distanceBetweenTiles * ZTiles) * 0.5f + ( 0.5f );
		int iLoopZ = 0;
        float tempZ = zOffset;
        for( int y = 0; y<ZTiles; y++ )
        {
		float tempX = xOffset;
		
        for( int x = 0; x<XTiles; x++ )
        {
            // check board beforehand if we should create a normal tile
            bool bPassTile = false;
			CreateBoardItems(arrItems, ref bPassTile, vOrigo, x, y, tempX, tempZ);
			
			Vector3 pos = vOrigo;
            pos += new Vector3(tempX, 0.0f, tempZ);
			
            // limit minx minz maxx maxz
            minX = Mathf.Min(minX, pos.x);
            maxX = Mathf.Max(maxX, pos.x);
			
            minZ = Mathf.Min(minZ, pos.z);
            maxZ = Mathf.Max(maxZ, pos.z);
			
            if( !bPassTile )
            {
                CoordinateObject obj = CreateObject(TypeDefine.eTYPE.eTYPE_TILE, new Vector3(vOrigo.x+tempX, vOrigo.y, vOrigo.z+tempZ), x, y-1, TypeDefine.eCOLOR.eCOLOR_NONE);

                GridLogic.ChangeTileColor(obj);

                arrTiles.Add(obj);
            }
							
            tempX += distanceBetweenTiles;
            }
			iLoopZ++;
            tempZ += distanceBetweenTiles;
        }
		
		print("min X " + minX + " max X " + maxX + " min Z " + minZ + " max Z " + maxZ);
		
		if(meshCreator != null)
		{
			meshCreator.CreateFromWorldMap(arrWorldMap, true, GridLogic.GetThemeColor(GameManager.Instance.GameTheme), MeshCreator.INumTilesX, MeshCreator.INumTilesY);
		}
		
		if( GameCamera != null )
		{
			Vector3 vCameraOffset;
			vCameraOffset = new Vector3();
			
			// cam position that looks at the center point
			Vector3 center = vOrigo;
			center.x = (maxX + minX)*0.5f;
			center.z = (maxZ + minZ)*0.5f;
			
			//store grid center point for shadow to use
			Vector3 vGridCenter = center;
			center.z = center.z+0.5f;
			
			Vector3 vCameraPosition = center;
			
			
			// support scene distance where the game was intended to be played an 9:16 resolution: get distance from center to screen edge, place the camera that far + safe zone from grid center
			int iMaxTilesOnAxis = XTiles;
			if((ZTiles-1) > iMaxTilesOnAxis)
			{
				iMaxTilesOnAxis = ZTiles-1;
			}
			
			vCameraOffset.x = 0;
						
			vCameraOffset.y = 6.5f+(iMaxTilesOnAxis - 3.0f)*1.3f;
			
			vCameraOffset.z = 0;
			
			vCameraOffset = Quaternion.Euler(0, 0, 0)*vCameraOffset; // this looks.... redundant... :/
			
			vCameraPosition += vCameraOffset;
			
			GameCamera.transform.position = vCameraPosition; 
			GameCamera.transform.LookAt(center);
			
			// Shadow position
			Vector3 vShadowSize;
			vShadowSize = new Vector3();

			vShadowSize.x = (maxX - minX)*0.5f;
			vShadowSize.y = 0.0f;
			vShadowSize.z = (maxZ - minZ)*0.5f;
			
			if( meshCreator != null )
			{
				meshCreator.CreateShadow(GameCamera, vGridCenter, vShadowSize, 0.6f, 0.75f, gridShadowPrefab);	
			}
		}
		LinkButtonsToBlockWalls(arrItems);
    }

	void CreateBoardItems(List<GameBoardItem> arrItems, ref bool bPassTile, Vector3 vOrigo, int posx, int posy, float xOffset, float zOffset)
	{
		foreach (GameBoardItem item in arrItems)
		{
			if (item.Type == GameBoardItem.ItemType.Teleport)
			{
				//teleport position was out of area
				if (item.Position.x < 0)
				{
					item.Position.x = 0;
				}
				else if (item.Position.x > xTiles - 1)
				{
					item.Position.x = xTiles - 1;
				}
				if (item.Position.y < 0)
				{
					item.Position.y = 0;
				}
				else if (item.Position.y > zTiles - 1)
				{
					item.Position.y = zTiles - 1;
				}
			}
			if (posy == (int)item.Position.y && posx == (int)item.Position.x)
			{
				Vector3 vc = new Vector3(vOrigo.x + xOffset, vOrigo.y + 0.275f, vOrigo.z + zOffset);
				List<CoordinateObject> arr = null;
				TypeDefine.eTYPE type = TypeDefine.eTYPE.eTYPE_UNKNOWN;
				switch (item.Type)
				{
					case GameBoardItem.ItemType.Blocker:
						arr = arrBlocks;
						type = TypeDefine.eTYPE.eTYPE_BLOCK;
						bPassTile = true;
						break;
					case GameBoardItem.ItemType.Slider:
						arr = arrPlayers;
						type = TypeDefine.eTYPE.eTYPE_PLAYER;
						break;
					case GameBoardItem.ItemType.Target:
						arr = arrGoals;
						type = TypeDefine.eTYPE.eTYPE_GOAL;
						vc.y = vOrigo.y;
						bPassTile = true;
						break;
					case GameBoardItem.ItemType.Teleport:
						type = TypeDefine.eTYPE.eTYPE_TELEPORT;
						vc.y = vOrigo.y + 0.5f;
						break;
					case GameBoardItem.ItemType.Button:
						type = TypeDefine.eTYPE.eTYPE_BUTTON;
						vc.y = vOrigo.y;
						bPassTile = true;
						break;
					case GameBoardItem.ItemType.LaserWall:
						type = TypeDefine.eTYPE.eTYPE_BLOCKWALL;
						break;
					default:
						break;
				}
				if (type != TypeDefine.eTYPE.eTYPE_UNKNOWN)
				{
					if (type == TypeDefine.eTYPE.eTYPE_TELEPORT)
					{
						TypeDefine.eDIRECTION dir = TypeDefine.eDIRECTION.eDIRECTION_NONE;
						//horizontal teleport is on border
						switch (item.TeleportDirection)
						{
							case GameBoardItem.TeleportDirectionEnum.Horizontal:
								dir = TypeDefine.eDIRECTION.eDIRECTION_LEFT;
								if (item.Position.x == 0)
								{
									vc.x -= 0.6f;
								}
								else
								{
									dir = TypeDefine.eDIRECTION.eDIRECTION_RIGHT;
									vc.x += 0.6f;
								}
								break;
							case GameBoardItem.TeleportDirectionEnum.Vertical:
								dir = TypeDefine.eDIRECTION.eDIRECTION_DOWN;
								if (item.Position.y == 0)
								{
									vc.z -= 0.6f;
								}
								else
								{
									dir = TypeDefine.eDIRECTION.eDIRECTION_UP;
									vc.z += 0.6f;
								}
								break;
							default:
								break;

						}
						TypeDefine.eCOLOR color = GridLogic.GameBoardColorToCoordinateObjectColor(item.Colour, item.Type);
						CoordinateObject obj = CreateObject(type, vc, posx, posy, color);
						TeleportObject tObj = new TeleportObject(obj);
						tObj.gameObject.transform.rotation = teleportPrefab[0].transform.rotation;

						tObj.EDirection = dir;
						tObj.color = GridLogic.GameBoardColorToCoordinateObjectColor(item.Colour, item.Type);
						GridLogic.ChangeObjectMaterialColor(tObj);
						/////DIRTY hack, we need to be able to find suitable target teleport for porting.
						/////Otherwise we dont know in which direction to end up
						TypeDefine.eDIRECTION targetDir = TypeDefine.eDIRECTION.eDIRECTION_NONE;
						float yRot = 0;
						switch (dir)
						{
							case TypeDefine.eDIRECTION.eDIRECTION_LEFT:
								targetDir = TypeDefine.eDIRECTION.eDIRECTION_RIGHT;
								yRot = 270;
								break;
							case TypeDefine.eDIRECTION.eDIRECTION_UP:
								targetDir = TypeDefine.eDIRECTION.eDIRECTION_DOWN;
								yRot = 0;
								break;
							case TypeDefine.eDIRECTION.eDIRECTION_DOWN:
								targetDir = TypeDefine.eDIRECTION.eDIRECTION_UP;
								yRot = 180;
								break;
							case TypeDefine.eDIRECTION.eDIRECTION_RIGHT:
								targetDir = TypeDefine.eDIRECTION.eDIRECTION_LEFT;
								yRot = 90;
								break;
						}
						foreach (TeleportObject tPobj in arrTeleports)
						{
							if (tPobj.color == tObj.color && tPobj.EDirection == targetDir)
							{
								tPobj.TargetX = tObj.posX;
								tPobj.TargetY = tObj.posY;
								tObj.TargetX = tPobj.posX;
								tObj.TargetY = tPobj.posY;
							}
						}
						tObj.gameObject.transform.Rotate(0, yRot, 0);
						arrTeleports.Add(tObj);
					}
					else if (type == TypeDefine.eTYPE.eTYPE_BUTTON)
					{
						if (!GridLogic.IsButtonAlreadyInArray(arrButtons, (int)item.Position.x, (int)item.Position.y))
						{
							CoordinateObject obj = CreateObject(type, vc, posx, posy, TypeDefine.eCOLOR.eCOLOR_NONE);
							GridLogic.ChangeTileColor(obj);

							ButtonObject buttonObj = new ButtonObject(obj);
							arrButtons.Add(buttonObj);
						}
					}
					else if (type == TypeDefine.eTYPE.eTYPE_BLOCKWALL)
					{
						//If position.x and position.y have ".5" values (int's when not) then we have a wall in that direction
						TypeDefine.eDIRECTION dir = GetBlockWallDirection(item.Position.x, item.Position.y, posx, posy);
						switch (dir)
						{
							case TypeDefine.eDIRECTION.eDIRECTION_DOWN:
								vc.z -= 0.5f;
								break;
							case TypeDefine.eDIRECTION.eDIRECTION_LEFT:
								vc.x -= 0.5f;
								break;
							case TypeDefine.eDIRECTION.eDIRECTION_RIGHT:
								vc.x += 0.5f;
								break;
							case TypeDefine.eDIRECTION.eDIRECTION_UP:
								vc.z += 0.5f;
								break;
						}
						if (!GridLogic.IsBlockWallAlreadyInArray(arrBlockWalls, posx, posy, dir))
						{
							CoordinateObject obj = CreateObject(type, vc, posx, posy, TypeDefine.eCOLOR.eCOLOR_NONE);
							BlockWallObject bObj = new BlockWallObject(obj);
							bObj.EDirection = dir;

							if (dir == TypeDefine.eDIRECTION.eDIRECTION_RIGHT)
							{
								bObj.gameObject.transform.Rotate(0f, 90f, 0f);
							}



							arrBlockWalls.Add(bObj);
						}
					}
					else
					{
						if (arr != null)
						{
							TypeDefine.eCOLOR color = GridLogic.GameBoardColorToCoordinateObjectColor(item.Colour, item.Type);
							//hack, rises player in air
							if(type == TypeDefine.eTYPE.eTYPE_PLAYER)
							{
								vc.y += 0.075f;
							}
							CoordinateObject obj = CreateObject(type, vc, posx, posy, color);
							obj.color = color;
							GridLogic.ChangeObjectMaterialColor(obj);

							if (type == TypeDefine.eTYPE.eTYPE_BLOCK)
							{
								GridLogic.ChangeTileColor(obj);
								int rand = UnityEngine.Random.Range(0, 100) % 4;
                                float randRot = rand * 90;
                                obj.gameObject.transform.eulerAngles = new Vector3(0, randRot, 0);
							}

							arr.Add(obj);
						}
					}
				}
			}
		}
	}

	private TypeDefine.eDIRECTION GetBlockWallDirection(float gbX, float gbY, int tileX, int tileY)
	{
		float distanceX = gbX - tileX;
		float distanceY = gbY - tileY;
		TypeDefine.eDIRECTION retVal = TypeDefine.eDIRECTION.eDIRECTION_NONE;

		if (distanceX == 0.5f)
		{
			retVal = TypeDefine.eDIRECTION.eDIRECTION_RIGHT;
		}
		else if (distanceX < 0)
		{
			retVal = TypeDefine.eDIRECTION.eDIRECTION_LEFT;
		}
		else if (distanceY == 0.5f)
		{
			retVal = TypeDefine.eDIRECTION.eDIRECTION_UP;
		}
		else if (distanceY < 0)
		{
			retVal = TypeDefine.eDIRECTION.eDIRECTION_DOWN;
		}
		return retVal;
	}
	/// <summary>
	/// Returns blockwall at direction of position gridX, gridY
	/// </summary>
	/// <param name="gridX"></param>
	/// <param name="gridY"></param>
	/// <param name="direction"></param>
	/// <returns></returns>
	public BlockWallObject GetWall(int gridX, int gridY, TypeDefine.eDIRECTION direction)
	{
		if (direction == TypeDefine.eDIRECTION.eDIRECTION_LEFT)
		{
			gridX -= 1;
		}
		if (direction == TypeDefine.eDIRECTION.eDIRECTION_DOWN)
		{
			gridY -= 1;
		}
		foreach (BlockWallObject obj in arrBlockWalls)
		{
			if (obj.posX == gridX && obj.posY == gridY)
			{
				if (direction == TypeDefine.eDIRECTION.eDIRECTION_LEFT || direction == TypeDefine.eDIRECTION.eDIRECTION_RIGHT)
				{
					if (obj.EDirection == TypeDefine.eDIRECTION.eDIRECTION_RIGHT)
					{
						return obj;
					}
				}
				if (direction == TypeDefine.eDIRECTION.eDIRECTION_UP || direction == TypeDefine.eDIRECTION.eDIRECTION_DOWN)
				{
					if (obj.EDirection == TypeDefine.eDIRECTION.eDIRECTION_UP)
					{
						return obj;
					}
				}
			}

		}
		return null;
	}
	private void LinkButtonsToBlockWalls(List<GameBoardItem> arrItems)
	{
		foreach (ButtonObject btnObj in arrButtons)
		{
			foreach (GameBoardItem item in arrItems)
			{
				if (item.Type == GameBoardItem.ItemType.Button && btnObj.posX == (int)item.Position.x && btnObj.posY == (int)item.Position.y)
				{
					AddGameBoardWallsToButton(btnObj, item.affectedItems.ClosedWalls, false);
					AddGameBoardWallsToButton(btnObj, item.affectedItems.OpenedWalls, true);
					break;
				}
			}
		}
	}

	private void AddGameBoardWallsToButton(ButtonObject btnObj, List<GameBoardItem> arrWalls, bool inactiveWall)
	{
		foreach (GameBoardItem wall in arrWalls)
		{
			foreach (BlockWallObject wObj in arrBlockWalls)
			{
				if (wObj.posX == (int)wall.Position.x && wObj.posY == (int)wall.Position.y)
				{
					TypeDefine.eDIRECTION direction = GetBlockWallDirection(wall.Position.x, wall.Position.y, wObj.posX, wObj.posY);
					if (direction == wObj.EDirection)
					{
						if (inactiveWall)
						{
							wObj.SetWallInactive();
							wObj.AnimateCloseWall();
						}

						btnObj.ArrAffectedWalls.Add(wObj);
					}
				}
			}
		}
	}

    public void PlayerAtDestination( CoordinateObject cob )
	{
        CheckForBlockEffect( cob );
        CheckForLose( cob );
	}
	private void CheckForBlockEffect( CoordinateObject cob )
	{
		CoordinateObject goal = GridLogic.IsGoal( cob.posX, cob.posY, arrGoals );

		if ( goal != null )
			return;

		CoordinateObject block = null;

		if (eLastDirection == TypeDefine.eDIRECTION.eDIRECTION_RIGHT)
		{
			block = GridLogic.IsBlocker( cob.posX+1, cob.posY, arrBlocks );
		}
        if (eLastDirection == TypeDefine.eDIRECTION.eDIRECTION_LEFT)
        {
            block = GridLogic.IsBlocker(cob.posX - 1, cob.posY, arrBlocks);
        }
        if (eLastDirection == TypeDefine.eDIRECTION.eDIRECTION_UP)
        {
            block = GridLogic.IsBlocker(cob.posX, cob.posY + 1, arrBlocks);
        }
        if (eLastDirection == TypeDefine.eDIRECTION.eDIRECTION_DOWN)
        {
            block = GridLogic.IsBlocker(cob.posX, cob.posY - 1, arrBlocks);
        }

        if (block != null)
        {
            Animator anim = block.gameObject.GetComponent<Animator>();
            if (anim != null)
            {
                if (block.gameObject.name.Contains("BlockerOriginal"))
                {
                    if (eLastDirection == TypeDefine.eDIRECTION.eDIRECTION_RIGHT)
                    {
                        anim.Play("Block_default_collide_left", -1, 0);
                    }
                    if (eLastDirection == TypeDefine.eDIRECTION.eDIRECTION_LEFT)
                    {
                        anim.Play("Block_default_collide_right", -1, 0);
                    }
                    if (eLastDirection == TypeDefine.eDIRECTION.eDIRECTION_UP)
                    {
                        anim.Play("Block_default_collide_bottom", -1, 0);
                    }
                    if (eLastDirection == TypeDefine.eDIRECTION.eDIRECTION_DOWN)
                    {
                        anim.Play("Block_default_collide_top", -1, 0);
                    }
                }

                if (block.gameObject.name.Contains("Blocker_New1"))
                {
                    {
                        anim.Play("Blocker_New1AnimationEffect", -1, 0);
                    }
                }

                if (block.gameObject.name.Contains("Blocker_New2"))
                {
                    {
                        anim.Play("Blocker_New2AnimationEffect", -1, 0);
                    }
                }
            }
            else
            {
                Debug.Log("No Animator found");
            }
        }
		
	}
	
	private void CheckForLose( CoordinateObject cob )
	{
		bool bPassed = false;

		for ( int i = 0; i < arrPlayers.Count; i++ )
		{
			CoordinateObject obj = arrPlayers[ i ];

			if ( obj == cob )	// only if player that actually fell is the same type..
			{
				CoordinateObject goal = GridLogic.IsGoal( cob.posX, cob.posY, arrGoals );

				if ( goal != null )
				{
					StartCoroutine( DeletePlayer( obj.gameObject ) );
					arrPlayers.Remove( obj );
					i--;

                    if (goal.color == obj.color)
                    {
                        AudioManager.Instance.PlaySound(AudioManager.eGAME_SOUND.GAME_SOUND_FALL);
                    }
                    else
                    {
                        AudioManager.Instance.PlaySound(AudioManager.eGAME_SOUND.GAME_SOUND_WRONG_FALL);
                        endAnimator.StartLose();
                        bPassed = true;
                        break;
                    }
				}
			}
		}

        if (bPassed)
        {
            // lose!
            ProgressData data = CompleteLevel(true);
            SendProgressionEvent(data, "fail");
        }
	}

    void SendProgressionEvent(ProgressData data, string exitcode = "win")
    {
        string strTime = "W" + GameManager.Instance.CurrentWorldID.ToString() + "_M" + GameManager.Instance.CurrentMap.LocalMapNumber.ToString();

        // Event design 4.1: 
        // World_LevelNumber:Time_<telescope_value>
        // Stars_<starValue>
        // Moves_<movevalue>_exit_[win,fail] 

        //time = m/1000
        double time = data.time / 1000.0;
        double factor = 1.3; 
        double offset = 1; 
        
        //max limit of 3600 seconds (1 hour)
        double closest_value = offset;
        while (closest_value < 3600 && time > closest_value)
        	closest_value *= factor;
			
		int telescoped_value = (int)closest_value;

        AnalyticsLogic.NewDesignEvent(strTime + ":" + "Time_" + telescoped_value.ToString(), -1f);
        AnalyticsLogic.NewDesignEvent(strTime + ":" + "Moves_" + data.moves.ToString() + ":exit_" + exitcode, -1f);
        AnalyticsLogic.NewDesignEvent(strTime + ":" + "Stars_" + data.stars, -1f);
		AnalyticsLogic.NewDesignEvent(strTime + ":" + "UsedHint_" + GameManager.Instance.GetShopManager().GetUsedHints(), -1f); 
    }
	
	private IEnumerator DeletePlayer( GameObject go )
	{
		float fDistanceToDrop = 1.0f;
		float fDistanceDropped = 0.0f;
		float fSpeed = 0.0f;
		
		Vector3 vScale = go.transform.localScale;
		
		while( fDistanceDropped < fDistanceToDrop )
		{
			fSpeed = 4.0f * Time.deltaTime;
			fDistanceDropped += fSpeed;
			
			Vector3 vPos = go.transform.position;
			vPos.y -= fSpeed;
			go.transform.position = vPos;
			
			Vector3 vSubScale = vScale;
			vSubScale *= 1.0f - (fDistanceDropped/fDistanceToDrop);
			go.transform.localScale = vSubScale;
			
			yield return null;
		}
		
		GameObject.Destroy( go );
		
		yield return null;
	}

	// scale all particle effects attached to this grid (done so that hints can have smaller effects)
	public void ScaleParticles( float scale )
	{
		// search for all particle systems in child objects
		ParticleSystem[] comps = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in comps)
		{
			ps.startSize *= scale;
			ps.startSpeed *= scale;
		}
	}
	
	
	/*
	 * 	CreateObject creates preset gameobjects into grid
	 * 
	 */
	CoordinateObject CreateObject( TypeDefine.eTYPE type, Vector3 gridPosition, int coordinateX, int coordinateY, TypeDefine.eCOLOR color )
	{
		CoordinateObject obj = new CoordinateObject();

		GameObject prefab = tilePrefab;
		
		switch( type )
		{
		case TypeDefine.eTYPE.eTYPE_BLOCK:
			prefab = blockPrefab;
			break;
		case TypeDefine.eTYPE.eTYPE_GOAL:
                if (color == TypeDefine.eCOLOR.eCOLOR_PLAYER1)
                {
                    prefab = goalPrefab[0];
                }
                else if (color == TypeDefine.eCOLOR.eCOLOR_PLAYER2)
                {
                    prefab = goalPrefab[1];
                }
                else if (color == TypeDefine.eCOLOR.eCOLOR_PLAYER3)
                {
                    prefab = goalPrefab[2];
                }
                else 
                {
                    prefab = goalPrefab[3];
                }
			break;
		case TypeDefine.eTYPE.eTYPE_PLAYER:
                if (color == TypeDefine.eCOLOR.eCOLOR_PLAYER1)
                {
                    prefab = playerPrefab[0];
                }
                else if (color == TypeDefine.eCOLOR.eCOLOR_PLAYER2)
                {
                    prefab = playerPrefab[1];
                }
                else if (color == TypeDefine.eCOLOR.eCOLOR_PLAYER3)
                {
                    prefab = playerPrefab[2];
                }
                else 
                {
                    prefab = playerPrefab[3];
                }
			break;
		case TypeDefine.eTYPE.eTYPE_TILE:
			prefab = tilePrefab;
			break;
		case TypeDefine.eTYPE.eTYPE_TELEPORT:
			if (color == TypeDefine.eCOLOR.eCOLOR_TELEPORT1)
			{
				prefab = teleportPrefab[0];
			}
            else if (color == TypeDefine.eCOLOR.eCOLOR_TELEPORT2)
            {
                prefab = teleportPrefab[1];
            }
            else
            {
                prefab = teleportPrefab[2];
            }
			break;
		case TypeDefine.eTYPE.eTYPE_BUTTON:
			if (color == TypeDefine.eCOLOR.eCOLOR_WALL4)
			{
				prefab = buttonPrefab[0];
			}
			else if (color == TypeDefine.eCOLOR.eCOLOR_WALL2 || color == TypeDefine.eCOLOR.eCOLOR_WALL1)
			{
				prefab = buttonPrefab[1];
			}
			else
			{
				prefab = buttonPrefab[2];				
			}
			break;
		case TypeDefine.eTYPE.eTYPE_BLOCKWALL:
			if (color == TypeDefine.eCOLOR.eCOLOR_WALL4)
			{
				prefab = blockwallPrefab[0];				
			}
			else if (color == TypeDefine.eCOLOR.eCOLOR_WALL2 || color == TypeDefine.eCOLOR.eCOLOR_WALL1)
			{
				prefab = blockwallPrefab[1];
			}
			else
			{
				prefab = blockwallPrefab[2];
			}
			break;
		default:
			break;
		}
		obj.gameObject = Instantiate( prefab, gridPosition, base.transform.rotation ) as GameObject;
		obj.gameObject.transform.parent = base.transform;
		obj.gameObject.transform.position = gridPosition;

		if( type == TypeDefine.eTYPE.eTYPE_PLAYER )
		{
			PlayerController cController = (PlayerController)obj.gameObject.AddComponent( typeof(PlayerController) );
			cController.grid = this;
			cController.playerObject = obj;
			obj.gameObject.transform.eulerAngles = new Vector3( 90, 0, 0 );
		}

		obj.posX = coordinateX;
		obj.posY = coordinateY;
		obj.position = gridPosition;
		obj.type = type;
		
		return obj;
	}

	public void Move(TypeDefine.eDIRECTION direction)
	{

        if(GameManager.Instance.GamePaused)
        {
            return;
        }

		// if movement is buffered
		if (!bMovementReady)
		{
			eBufferedMovement = direction;
			return;
		}

        bool bFirstMove = false;
        if (eLastDirection == TypeDefine.eDIRECTION.eDIRECTION_NONE)
        {
            bFirstMove = true;
        }

		if (direction != TypeDefine.eDIRECTION.eDIRECTION_NONE)
		{
			foreach( CoordinateObject player in ArrPlayers )
			{
				PlayerController pController = player.gameObject.GetComponent<PlayerController>();
				
				if ( pController != null )
				{
					pController.Move(direction);
				}
			}
		}
		
		eLastDirection = direction;
	
		if (arrPlayers != null)
		{
            SetMovementReady(GridLogic.AllPlayersStopped( arrPlayers ));
		}
		else
		{
            SetMovementReady(false);
		}
		
		ScoreLogic sl = GetComponent<ScoreLogic>();
		if(sl != null)
		{
			sl.SetInPlace(bMovementReady);
		}
		
		if (bMovementReady)
		{

			eNextDirection = RequestNextMove(eLastDirection).direction;

			eLastDirection = TypeDefine.eDIRECTION.eDIRECTION_NONE;

			CheckButtons();

			// in-place movement callback
			CheckForWin();
			
			
			fAcceleration = 0;

            TypeDefine.eCOLOR[] arSequence = { TypeDefine.eCOLOR.eCOLOR_PLAYER1, 
                                               TypeDefine.eCOLOR.eCOLOR_PLAYER2, 
                                               TypeDefine.eCOLOR.eCOLOR_PLAYER3, 
                                               TypeDefine.eCOLOR.eCOLOR_PLAYER4, 
                                               TypeDefine.eCOLOR.eCOLOR_PLAYER5};

            float stopTimer = UnityEngine.Random.Range(0.1f, 0.3f);

            for (int i = 0; i < arSequence.Length; i++)
            {
                foreach (CoordinateObject player in ArrPlayers)
                {
                    if (player.color == arSequence[i])
                    {
                        PlayerController playerController = player.gameObject.GetComponent<PlayerController>();
                        playerController.StopMovement(true, stopTimer);
                        
                        stopTimer += UnityEngine.Random.Range(0.2f, 0.4f);
                    }
                }
            }

			if(tutorialLogic != null)
			{
				tutorialLogic.OnMoveFinished();
			}

			// Do a new move if one has been buffered
			if (eBufferedMovement != TypeDefine.eDIRECTION.eDIRECTION_NONE)
			{
				TypeDefine.eDIRECTION eTempBuffer = eBufferedMovement;
				eBufferedMovement = TypeDefine.eDIRECTION.eDIRECTION_NONE;
				Move(eTempBuffer);
			}
		}
		else
		{
            if(bFirstMove)
            {
                // reset timer
                ScoreLogic scl = GetComponent<ScoreLogic>();

                if (scl != null)
                {
					if(CurrentLevelDef != null)
					{
	                	string solution = CurrentLevelDef.ShortestSolution.Replace(" ", string.Empty);
						scl.Begin(solution.Length);
	                }

					AudioManager.Instance.PlaySound(AudioManager.eGAME_SOUND.GAME_SOUND_SWIPE);
					
					bHintActivated = false;
		            sl.AddMove();

		            ShopButtonLogic buttonLogic = UnityEngine.Object.FindObjectOfType<ShopButtonLogic>();
		            if (buttonLogic != null)
		            {
		                buttonLogic.StopHintAnimation();
		            }

		            if (tutorialLogic != null)
		            {
		                tutorialLogic.OnMoveStarted(eLastDirection);
		            }
                }
            }
		}
	}

    public LogicDB.HintInfo RequestNextMove(TypeDefine.eDIRECTION dir)
    {
        MoveData data = new MoveData();
        data.ePreviousMoveDirection = dir;
        for (int i = 0; i < arrPlayers.Count; i++)
        {
            CoordinateObject col = arrPlayers[i];
            PlayerData player = new PlayerData();
            
            player.posX = col.posX;
            player.posY = col.posY;
            player.color = GridLogic.PlayerColorToGameBoardColor(col.color);

            data.arrPlayers.Add(player);
        }
        return LogicDB.GetNextMove(data);
    }

	public void HideAllElements()
	{
        bGridHidden = true;

        foreach (CoordinateObject block in arrBlocks)
        {
            Renderer[] renderers = block.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                r.enabled = false;
            }
        }

        foreach (CoordinateObject button in arrButtons)
        {
            button.gameObject.GetComponent<Renderer>().enabled = false;

            Renderer[] renderers = button.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                r.enabled = false;
            }
        }

        foreach (CoordinateObject goal in arrGoals)
        {
            Renderer[] renderers = goal.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                r.enabled = false;
            }
        }

        foreach (CoordinateObject player in arrPlayers)
        {
            Renderer[] renderers = player.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                r.enabled = false;
            }
        }

        foreach (CoordinateObject teleport in arrTeleports)
        {
            Renderer[] renderers = teleport.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                r.enabled = false;
            }

            ParticleSystem[] particles = teleport.gameObject.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in particles)
            {
                p.Stop();
            }
        }

        foreach (CoordinateObject blockWall in arrBlockWalls)
        {
            Renderer[] renderers = blockWall.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                r.enabled = false;
            }

            ParticleSystem[] particles = blockWall.gameObject.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in particles)
            {
                p.Stop();
            }
        }

        foreach (CoordinateObject tile in arrTiles)
        {
            tile.gameObject.GetComponent<Renderer>().enabled = false;
        }
	}

    public void ShowAllElements()
    {
        bGridHidden = false;

        foreach (CoordinateObject block in arrBlocks)
        {
            Renderer[] renderers = block.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                r.enabled = true;
            }
        }

        foreach (CoordinateObject button in arrButtons)
        {
            button.gameObject.GetComponent<Renderer>().enabled = true;

            Renderer[] renderers = button.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                r.enabled = true;
            }
        }

        foreach (CoordinateObject goal in arrGoals)
        {
            Renderer[] renderers = goal.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                r.enabled = true;
            }
        }

        foreach (CoordinateObject player in arrPlayers)
        {
            Renderer[] renderers = player.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                r.enabled = true;
            }
        }

        foreach (CoordinateObject teleport in arrTeleports)
        {
            Renderer[] renderers = teleport.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                r.enabled = true;
            }

            ParticleSystem[] particles = teleport.gameObject.GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem p in particles)
            {
                if (!p.name.Contains("Teleport"))
                {
                    p.Play();
                }
            }
        }


        foreach (CoordinateObject blockWall in arrBlockWalls)
        {
            Renderer[] renderers = blockWall.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                r.enabled = true;
            }

            ParticleSystem[] particles = blockWall.gameObject.GetComponentsInChildren<ParticleSystem>();

            foreach (ParticleSystem p in particles)
            {
                p.Play();
            }
        }

        foreach (CoordinateObject tile in arrTiles)
        {
            tile.gameObject.GetComponent<Renderer>().enabled = true;
        }
    }


    public void MainMenu()
    {
        Application.LoadLevel("MainMenu");
    }


    public void ResetMap()
    {
        if (!bWin && !bLose)
        {
            ProgressData data = CompleteLevel(true);
            SendProgressionEvent(data, "reset");
        }

        GameManager.Instance.OpenGameScene(true);
    }

    public void CheckForWin()
    {
        // a level lost when its last piece fell into another colour's target is not won
        if (bLose)
            return;

        bool bPlayerMissingGoal = false;

        foreach (CoordinateObject player in arrPlayers)
        {
            foreach (CoordinateObject goal in arrGoals)
            {
                if (player.color == goal.color)
                {
                    bPlayerMissingGoal = true;
                }
            }
        }

        if (arrPlayers.Count <= 0)
        {
            if(tutorialLogic != null)
            {
                tutorialLogic.FinishTutorial();
            }

            int preScore = CompletionLogic.GetTotalScore().Get();
            ProgressData data = CompleteLevel();
            SendProgressionEvent(data);
            int scoreDiff = CompletionLogic.GetTotalScore().Get() - preScore;

            endAnimator.StartWin();
            endAnimator.StartTotalScoreUpdate(scoreDiff);
        }
        else if (bPlayerMissingGoal == false)
        {
            if (tutorialLogic != null)
            {
                tutorialLogic.FinishTutorial();
            }

            int preScore = CompletionLogic.GetTotalScore().Get();
            ProgressData data = CompleteLevel();
            SendProgressionEvent(data);

            int scoreDiff = CompletionLogic.GetTotalScore().Get() - preScore;
            endAnimator.StartWin();
            endAnimator.StartTotalScoreUpdate(scoreDiff);
        }
    }


    ProgressData CompleteLevel( bool fail = false )
    {
        string mapID = GameManager.Instance.CurrentMap.MapID;

        ProgressData pData = CompletionLogic.GetPlayerProgress(mapID);
        ProgressData retVal = new ProgressData();

        if (pData == null)
        {
            pData = new ProgressData();
        }

        ScoreLogic scoreLogic = GetComponent<ScoreLogic>();

        if (scoreLogic != null)
        {
            CryptedInt iScore = scoreLogic.GetScore();
            CryptedInt iStars = scoreLogic.GetStars();
            int iTimeMillis = scoreLogic.GetElapsedTimeInMillis();
            int iMoves = scoreLogic.GetMoves();

            retVal.score = iScore.Get();
            retVal.stars = iStars.Get();
            retVal.time = iTimeMillis;
            retVal.moves = iMoves;

            if (iScore.Get() > pData.score)
            {
                pData.score = iScore.Get();
                pData.stars = iStars.Get();
                pData.time = iTimeMillis;
                pData.moves = iMoves;
            }
        }

        retVal.mapID = mapID;
        pData.mapID = mapID;

        if (!fail)
        {
            CompletionLogic.CompleteLevel(pData);
        }
        return retVal;
    }

    public void CheckButtons()
    {
        foreach (ButtonObject button in arrButtons)
        {
            bool bButtonPressed = false;
            foreach (CoordinateObject player in ArrPlayers)
            {
                int playerPosX = player.posX;
                int playerPosY = player.posY;
                if (button.posX == playerPosX && button.posY == playerPosY)
                {
                    button.ButtonPressed();
                    bButtonPressed = true;
                }
            }

            if (!bButtonPressed)
            {
                button.ButtonReleased();
            }
        }
    }

	// Update is called once per frame
	void Update () {
		
		if( !bAllLoaded )
			bAllLoaded = true;
		
		if (arrPlayers != null)
		{
            SetMovementReady(GridLogic.AllPlayersStopped(arrPlayers));
		}
		else
		{
            SetMovementReady(false);
		}
		
		if ( bMovementReady == true && eLastDirection != TypeDefine.eDIRECTION.eDIRECTION_NONE )
		{
			//Do the pending movement
			Move( eLastDirection );
		}

        if (bMovementReady)
        {
            fAcceleration = 0.0f;
        }
        else
        {
            fAcceleration += Time.deltaTime * 4.0f;
            fAcceleration = Mathf.Clamp( fAcceleration, 0.0f, 1.0f );
        }

		if (bUpdateGridTilt)
		{
		    UpdateGridTilt();
		}
        UpdateTileTilt();
		
	}

    void UpdateBlocks()
    {
        fBlockAngle += Time.deltaTime * 10;

        float fWaveLen = 8.0f;

        if (fBlockAngle > (6.28318548f * fWaveLen))
        {
            fBlockAngle -= (6.28318548f * fWaveLen);
        }
        float fTempAngle = fBlockAngle;
        for (int i = 0; i < arrBlocks.Count; i++)
        {
            fTempAngle -= 2.0f;

            CoordinateObject block = arrBlocks[i];

            Vector3 pos = block.gameObject.transform.position;
            pos.y = transform.position.y;

            if (fTempAngle < (0.5f * Mathf.PI) && fTempAngle >= 0.0f )
            {
                pos.y = transform.position.y + 0.1f + Mathf.Sin(fTempAngle) * 0.4f;
            }
            else if (fTempAngle >= (0.5f * Mathf.PI) && fTempAngle <= 4.0f * Mathf.PI )
            {
                pos.y = transform.position.y + 0.1f + Mathf.Sin(((0.5f * Mathf.PI) + (fTempAngle - (0.5f * Mathf.PI))) * 0.25f) * 0.4f;
            }
            else
            {
                pos.y = transform.position.y + 0.1f + Mathf.Sin((fTempAngle - Mathf.PI)*0.25f) * 0.05f; 
            }

            block.gameObject.transform.position = pos;

        }
    }


    void UpdateGridTilt()
	{
        switch (eLastDirection)
        {
            case TypeDefine.eDIRECTION.eDIRECTION_LEFT: desiredNormal.Set(-1, 0, 0);
                break;
            case TypeDefine.eDIRECTION.eDIRECTION_RIGHT: desiredNormal.Set(1, 0, 0);
                break;
            case TypeDefine.eDIRECTION.eDIRECTION_UP: desiredNormal.Set(0, 0, 1);
                break;
            case TypeDefine.eDIRECTION.eDIRECTION_DOWN: desiredNormal.Set(0, 0, -1);
                break;
            default: desiredNormal.Set(0, 1, 0);
                break;
        }

        float fAngleConstant = 5;

        float fSpeed = Time.deltaTime * 20.0f;
        fSpeed = Mathf.Clamp(fSpeed, 0.0f, 1.0f);
        currentNormal += (desiredNormal - currentNormal) * fSpeed;
        gameObject.transform.eulerAngles = new Vector3( currentNormal.z * fAngleConstant, 0, -currentNormal.x * fAngleConstant );
  	}

    void UpdateTileTilt()
    {
        Vector3 vPlayerRadius = new Vector3(0.45f, 0.45f, 0.45f);

        // tile in player direction tilts towards player
        float fAngleConstant = 25.0f;

        for (int i = 0; i < arrTiles.Count; i++)
        {
            CoordinateObject tile = arrTiles[i];

            Vector3 tilePos = tile.gameObject.transform.position;

            bool bSubstituted = false;

            for (int j = 0; j < arrPlayers.Count; j++)
            {
                CoordinateObject player = arrPlayers[j];
                PlayerController pc = player.gameObject.GetComponent<PlayerController>();

                Vector3 playerPos = player.gameObject.transform.position;

                Vector3 vDiff = playerPos - tilePos;
                vDiff.y = 0.0f;


                // if the tile is close enough
                if (Mathf.Abs(vDiff.x) <= vPlayerRadius.x &&
                    Mathf.Abs(vDiff.z) <= vPlayerRadius.z)
                {
                    bSubstituted = true;

                    if (pc.EMoving == TypeDefine.eMOVESTATE.eMOVESTATE_STOPPED)
                    {
                        tile.desiredNormal.Set(0, 1, 0);
                    }
                    else
                    {
                        vDiff.Normalize();
                        tile.desiredNormal = vDiff;
                    }

                }
            }

            if (!bSubstituted)
            {
                tile.desiredNormal.Set(0, 1, 0);
            }

            float fSpeed = Time.deltaTime * 30.0f;
            fSpeed = Mathf.Clamp(fSpeed, 0.0f, 1.0f);

            tile.currentNormal += (tile.desiredNormal - tile.currentNormal) * fSpeed;
            tile.gameObject.transform.localEulerAngles = new Vector3(tile.currentNormal.z * fAngleConstant, 0, -tile.currentNormal.x * fAngleConstant);

        }
    }

	public void Solve()
	{
        if (!bWin && !bLose && bMovementReady && iSolveIndex < strSolve.Length)
        {
            char c = strSolve[iSolveIndex];

            switch(c)
            {
                case 'L': Move(TypeDefine.eDIRECTION.eDIRECTION_LEFT);
                    break;
                case 'R': Move(TypeDefine.eDIRECTION.eDIRECTION_RIGHT);
                    break;
                case 'U': Move(TypeDefine.eDIRECTION.eDIRECTION_UP);
                    break;
                case 'D': Move(TypeDefine.eDIRECTION.eDIRECTION_DOWN);
                    break;
                default:
                    break;
            }
            iSolveIndex++;
        }
	}
	public void MoveWorldBack()
	{
	}
	
	public void MoveWorldForward()
	{
	}
		
	public void MoveWorld( int Dir )
	{
	}
	
	public void OnWorldMap()
	{
        if (!bWin && !bLose)
        {
            ProgressData data = CompleteLevel(true);
            SendProgressionEvent(data, "exit");
        }

        AudioManager.Instance.PlayAudio(menuMusicObject, true);

        Application.LoadLevel("WorldMap");
	}
	public void OnCommentChanged(string strComment)
	{
        GameManager gm = GameManager.Instance;

        if (gm.CurrentMapDef != null)
        {
            int nIndex = LogicDB.GetMapArrayIndex(gm.CurrentMapDef.StringId);
            if (nIndex >= 0)
                LogicDB.LevelsNew[nIndex].Comment = strComment;
        }
	}
	
	
	/// <summary>
	/// Returns the teleport at iX,iY that faces direction dir
	/// </summary>
	/// <param name="iX">grid position x</param>
	/// <param name="iY">grid position y</param>
	/// <param name="dir">direction eDirection</param>
	/// <returns>Teleport at that position facing dir, or null</returns>
	public TeleportObject GetSourceTeleport(int iX, int iY, TypeDefine.eDIRECTION dir)
	{
		foreach (TeleportObject obj in arrTeleports)
		{
			if (obj.posX == iX && obj.posY == iY && dir == obj.EDirection)
			{
				return obj;
			}
		}
		return null;
	}
    //Returns target teleport if one exists at location
    public TeleportObject GetTargetTeleport(int iX, int iY, TypeDefine.eDIRECTION dir)
    {
        foreach (TeleportObject obj in arrTeleports)
        {
            if (obj.posX == iX && obj.posY == iY)
            {
                if (dir == TypeDefine.eDIRECTION.eDIRECTION_LEFT && obj.EDirection == TypeDefine.eDIRECTION.eDIRECTION_RIGHT)
                {
                    return obj;
                }
                if (dir == TypeDefine.eDIRECTION.eDIRECTION_RIGHT && obj.EDirection == TypeDefine.eDIRECTION.eDIRECTION_LEFT)
                {
                    return obj;
                }
                if (dir == TypeDefine.eDIRECTION.eDIRECTION_UP && obj.EDirection == TypeDefine.eDIRECTION.eDIRECTION_DOWN)
                {
                    return obj;
                }
                if (dir == TypeDefine.eDIRECTION.eDIRECTION_DOWN && obj.EDirection == TypeDefine.eDIRECTION.eDIRECTION_UP)
                {
                    return obj;
                }
            }
        }
        return null;
    }
}
