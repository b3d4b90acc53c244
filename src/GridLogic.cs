/*
 * Static helpers for the game board. They keep the index of the level to play in the shared static
 * field iIndex and fetch its definition from LogicDB. They also look up positions in lists of
 * buttons, walls, goals and blockers, and color board objects from the current world theme.
 * UpdateIndexByMapId, LoadCurrentWorldFirstMap and SelectNextPrevMap set iIndex by turning a map
 * ID into a LogicDB index; the last two then load the TiltGame scene, and GetLevelDefinitions
 * reads iIndex and remembers its result in lastLevelDef. The color helpers read GameTheme and
 * isXperia() from GameManager.Instance, and two converters map between GameBoardItem colours and
 * TypeDefine.eCOLOR.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GridLogic : MonoBehaviour
{

	/// <summary>
	/// Holds the definition GetLevelDefinitions last returned; an out-of-range index leaves it
	/// unchanged instead of clearing it.
	/// </summary>
	private static LevelDef lastLevelDef;
	public static int IIndex { get { return iIndex; } set { iIndex = value; } }
    /// <summary>
    /// Position in LogicDB.LevelsNew of the level to play; being static it keeps its value across
    /// scene loads, which is why the map-selection methods set it just before loading TiltGame.
    /// </summary>
    private static int iIndex = 0;

    //-----------

    public static bool isXperiaWorldIndex(int worldIndex)
    {
        // Can only return true when isXperia() is true; indices 2, 5 and 7 are the positions
        // GetThemeColor fills from xperiaColorCodes.
        if (GameManager.Instance.isXperia())
        {
            // check if the world index is one of the Xperia special worlds
            if (worldIndex == 2 || worldIndex == 5 || worldIndex == 7)
            {
                return true;
            }
        }
        return false;
    }

    public static LevelDef LastLevelDef
    {
        get { return lastLevelDef; }
    }

    public static LevelDef GetLevelDefinitions()
    {
        // An index at or past LevelsNew.Count yields null, so callers must handle the end of the
        // level list; lastLevelDef is refreshed only on success.
        if (iIndex < LogicDB.LevelsNew.Count)
        {
            lastLevelDef = LogicDB.GetLevel(iIndex);
            return lastLevelDef;
        }

        return null;
    }

    public static void GotoNextLevel()
    {

    }

    public static bool IsButtonAlreadyInArray(List<ButtonObject> arrButtons, int posx, int posy)
    {
        // Linear scan that matches on cell position alone; returns true on the first hit and false
        // for an empty list.
        foreach (ButtonObject cob in arrButtons)
        {
            if (cob.posX == posx && cob.posY == posy)
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsBlockWallAlreadyInArray(List<BlockWallObject> arrWalls, int posx, int posy, TypeDefine.eDIRECTION direction)
    {
        foreach (BlockWallObject cob in arrWalls)
        {
            // A wall matches only when both the cell and the direction agree, so one cell can hold
            // walls on several sides.
            if (cob.posX == posx && cob.posY == posy && cob.EDirection == direction)
            {
                return true;
            }
        }

        return false;
    }

    public static int GetTotalTileCount(LevelDef def)
    {
        // Product of both board dimensions truncated to int, e.g. a 6 by 8 board gives 48.
        return (int) (def.BoardDimensions.x * def.BoardDimensions.y);
    }

    public static int GetTileCountX(LevelDef def)
    {
        return (int) def.BoardDimensions.x;
    }

    public static int GetTileCountY(LevelDef def)
    {
        // Recovers the row count as total divided by width in integer division, e.g. 48 / 6 = 8;
        // the quotient is already an int, and a width that truncates to 0 would divide by zero.
        return Mathf.FloorToInt(GetTotalTileCount(def) / GetTileCountX(def));
    }

    public static CoordinateObject IsGoal(int x, int y, List<CoordinateObject> arrGoals)
    {
        // Returns the first goal at (x, y) or null, so the result serves both as a presence test
        // and as a handle to the object.
        foreach (CoordinateObject cob in arrGoals)
        {
            if (cob.posX == x && cob.posY == y)
                return cob;
        }

        return null;
    }

    public static CoordinateObject IsBlocker(int x, int y, List<CoordinateObject> arrBlocks)
    {
        // Same first-match scan as IsGoal, applied to blockers.
        foreach (CoordinateObject cob in arrBlocks)
        {
            if (cob.posX == x && cob.posY == y)
                return cob;
        }

        return null;
    }

    public static bool AllPlayersMoving(List<CoordinateObject> arrPlayers)
    {
        foreach (CoordinateObject cob in arrPlayers)
        {
            // Objects without a PlayerController are skipped and cannot make the result false; an
            // empty list also yields true.
            PlayerController pc = cob.gameObject.GetComponent<PlayerController>();
            if (pc != null)
            {
                if (pc.EMoving != TypeDefine.eMOVESTATE.eMOVESTATE_MOVING)
                    return false;
            }
        }

        return true;
    }

    public static UnityEngine.Color GetNextWorldThemeColor()
    {
        // Takes the theme of the world after the current one and colors it through the same table
        // as GetThemeColor.
        TypeDefine.eWORLDTHEME eTheme = GameManager.Instance.getWorldTheme(GameManager.Instance.GetNextWorldID());
        return GetThemeColor(eTheme);
    }

    public static Color GetThemeColor(TypeDefine.eWORLDTHEME theme)
    {
        // The fixed string parse replaces the grey start value, and the table entry parsed further
        // down replaces it again.
        UnityEngine.Color c = new Color(0.5f, 0.5f, 0.5f);
        UnityEngine.ColorUtility.TryParseHtmlString("#d131a6", out c);

        // One entry per world theme in theme order; entry k serves the theme whose underlying
        // value is k + 1.
        string[] hexColorCodes =
        {
			"#35cbd7", "#feb417", "#8160b8", "#7ad12d",
			"#91005b", "#de5717", "#5e8ba2", "#f6db36",
			"#4579f1", "#c4465b", "#d90e0e", "#d86a34",
			"#794d33", "#d2ed62", "#4ae319", "#35b39d",
			"#cbfb00", "#7019e1", "#99c733", "#718e65"
		};

        string[] xperiaColorCodes =
        {
            "#35b39d", "#35b39d", "#35b39d"
        };

        int worldIndex;

        List<string> codeContainer;
        // When isXperia() is true, a 20-entry list is rebuilt: positions 2, 5 and 7 take
        // xperiaColorCodes and every other position takes the next unused hexColorCodes entry. The
        // regular colors therefore shift, e.g. position 3 gets hexColorCodes[2], position 8 gets
        // hexColorCodes[5], and the last three hexColorCodes entries go unused.
        if (GameManager.Instance.isXperia()) // create custom code container for xperia version
        {
            codeContainer = new List<string>();
            int i = 0;
            int xi = 0;
            // isXperiaWorldIndex must yield exactly three hits, or xperiaColorCodes overruns.
            for (int a = 0; a < hexColorCodes.Length; a++)
            {
                if (isXperiaWorldIndex(a))
                {
                    codeContainer.Add(xperiaColorCodes[xi]);
                    xi++;
                }
                else
                {
                    codeContainer.Add(hexColorCodes[i]);
                    i++;
                }
            }
        }
        else
        {
            codeContainer = new List<string>(hexColorCodes);
        } 

        // Theme values are 1-based: value 1 reads entry 0, values of 0 or below clamp to entry 0,
        // and the value must not exceed 20 because the list holds 20 entries.
        worldIndex = (int) theme - 1;

        if (worldIndex < 0)
            worldIndex = 0;

        string hexStr = codeContainer [worldIndex];

        UnityEngine.ColorUtility.TryParseHtmlString(hexStr, out c);
        return c;
    }

    public static Color GetThemeAlternateColor()
    {
        UnityEngine.Color c = new Color(0.5f, 0.5f, 0.5f);
        UnityEngine.ColorUtility.TryParseHtmlString("#d131a6", out c);
        // Themes 1 to 10 each get their own accent string, themes 11 to 20 share one string, and
        // any other value takes the default branch.
        switch (GameManager.Instance.GameTheme)
        {
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME1:
                ColorUtility.TryParseHtmlString("#d70075", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME2:
                ColorUtility.TryParseHtmlString("#ff5db3", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME3:
                ColorUtility.TryParseHtmlString("#ff9042", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME4:
                ColorUtility.TryParseHtmlString("#ffd93f", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME5:
                ColorUtility.TryParseHtmlString("#e8a231", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME6:
                ColorUtility.TryParseHtmlString("#21ebc7", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME7:
                ColorUtility.TryParseHtmlString("#2ba0ff", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME8:
                ColorUtility.TryParseHtmlString("#56afcf", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME9:
                ColorUtility.TryParseHtmlString("#3f62ff", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME10:
                ColorUtility.TryParseHtmlString("#ff3c74", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME11:
                ColorUtility.TryParseHtmlString("#ffffff", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME12:
                ColorUtility.TryParseHtmlString("#ffffff", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME13:
                ColorUtility.TryParseHtmlString("#ffffff", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME14:
                ColorUtility.TryParseHtmlString("#ffffff", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME15:
                ColorUtility.TryParseHtmlString("#ffffff", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME16:
                ColorUtility.TryParseHtmlString("#ffffff", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME17:
                ColorUtility.TryParseHtmlString("#ffffff", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME18:
                ColorUtility.TryParseHtmlString("#ffffff", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME19:
                ColorUtility.TryParseHtmlString("#ffffff", out c);
                break;
            case TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME20:
                ColorUtility.TryParseHtmlString("#ffffff", out c);
                break;
            default:
                ColorUtility.TryParseHtmlString("#ab005d", out c);
                break;
        }
        return c;
    }

    public static void ApplyWorldThemeToImage(Image i)
    {
        // A null Image is ignored; otherwise it takes the color of the current GameTheme.
        if (i != null)
        {
            i.color = GetThemeColor(GameManager.Instance.GameTheme);
        }
    }

    public static void ChangeObjectMaterialColor(CoordinateObject cob)
    {
        // Only the object's own Renderer is tinted, not its children. Objects without a Renderer,
        // and colors outside the ten listed cases, are left unchanged; player and teleport colors
        // with the same number share a tint.
        Renderer rend = cob.gameObject.GetComponent<Renderer>();

        if (rend != null)
        {
            switch (cob.color)
            {
                case TypeDefine.eCOLOR.eCOLOR_PLAYER1:
                    rend.material.color = Color.green;
                    break;
                case TypeDefine.eCOLOR.eCOLOR_PLAYER2:
                    rend.material.color = Color.yellow;
                    break;
                case TypeDefine.eCOLOR.eCOLOR_PLAYER3:
                    rend.material.color = Color.red;
                    break;
                case TypeDefine.eCOLOR.eCOLOR_PLAYER4:
                    rend.material.color = Color.black;
                    break;
                case TypeDefine.eCOLOR.eCOLOR_PLAYER5:
                    rend.material.color = Color.white;
                    break;
                // TELEPORT COLORS
                case TypeDefine.eCOLOR.eCOLOR_TELEPORT1:
                    rend.material.color = Color.green;
                    break;
                case TypeDefine.eCOLOR.eCOLOR_TELEPORT2:
                    rend.material.color = Color.yellow;
                    break;
                case TypeDefine.eCOLOR.eCOLOR_TELEPORT3:
                    rend.material.color = Color.red;
                    break;
                case TypeDefine.eCOLOR.eCOLOR_TELEPORT4:
                    rend.material.color = Color.black;
                    break;
                case TypeDefine.eCOLOR.eCOLOR_TELEPORT5:
                    rend.material.color = Color.white;
                    break;
            }
        }
    }

    public static void ChangeTileColor(CoordinateObject cob)
    {
        // Objects whose name contains Blocker_New1 keep their material colors, names containing
        // Blocker_New2 get GetThemeAlternateColor, and all others get the current theme color. The
        // match is by substring, so a name such as Blocker_New12 also passes the first test and is
        // skipped.
        if (cob.gameObject.name.Contains("Blocker_New1"))
        {
            return;
        }
        if (cob.gameObject.name.Contains("Blocker_New2"))
        {
            Renderer rend = cob.gameObject.GetComponent<Renderer>();
            if (rend != null)
            {
                rend.material.color = GetThemeAlternateColor();
            }

            // Buttons recolor only their own Renderer, here and in the else branch. Other types
            // also recolor every Renderer in their children, and because GetComponentsInChildren
            // includes the root's own Renderer, that one is set twice to the same color.
            if (cob.type != TypeDefine.eTYPE.eTYPE_BUTTON)
            {
                Renderer[] arrRenderers = cob.gameObject.GetComponentsInChildren<Renderer>();

                foreach (Renderer rends in arrRenderers)
                {
                    rends.material.color = GetThemeAlternateColor();
                }
            }
        }
        else
        {
            Renderer rend = cob.gameObject.GetComponent<Renderer>();
            if (rend != null)
            {
                rend.material.color = GetThemeColor(GameManager.Instance.GameTheme);
            }

            if (cob.type != TypeDefine.eTYPE.eTYPE_BUTTON)
            {
                Renderer[] arrRenderers = cob.gameObject.GetComponentsInChildren<Renderer>();

                foreach (Renderer rends in arrRenderers)
                {
                    rends.material.color = GetThemeColor(GameManager.Instance.GameTheme);
                }
            }
        }
    }

    /// <summary>
    /// Same name rules as ChangeTileColor, but it takes a bare GameObject with no type, so child
    /// renderers are always recolored.
    /// </summary>
    public static void ChangeGameObjectColor(GameObject ob)
    {
        if (ob.name.Contains("Blocker_New1"))
        {
            return;
        }

        if (ob.gameObject.name.Contains("Blocker_New2"))
        {
            Renderer rend = ob.gameObject.GetComponent<Renderer>();
            if (rend != null)
            {
                rend.material.color = GetThemeAlternateColor();
            }

            Renderer[] arrRenderers = ob.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer rends in arrRenderers)
            {
                rends.material.color = GetThemeAlternateColor();
            }
        }
        else
        {
            Renderer rend = ob.gameObject.GetComponent<Renderer>();
            if (rend != null)
            {
                rend.material.color = GetThemeColor(GameManager.Instance.GameTheme);
            }

            Renderer[] arrRenderers = ob.gameObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer rends in arrRenderers)
            {
                rends.material.color = GetThemeColor(GameManager.Instance.GameTheme);
            }
        }
    }

    public static TypeDefine.eCOLOR GameBoardColorToCoordinateObjectColor(GameBoardItem.ItemColour eColor, GameBoardItem.ItemType type)
    {
        // Sliders and targets map into the PLAYER range and teleports into the TELEPORT range with
        // the same ordinal, e.g. a Green slider becomes eCOLOR_PLAYER3 and a Green teleport
        // becomes eCOLOR_TELEPORT3. Any other item type, or a colour outside the five listed,
        // returns eCOLOR_NONE.
        if (type == GameBoardItem.ItemType.Slider ||
            type == GameBoardItem.ItemType.Target)
        {
            switch (eColor)
            {
                case GameBoardItem.ItemColour.Blue:
                    return TypeDefine.eCOLOR.eCOLOR_PLAYER1;

                case GameBoardItem.ItemColour.Cyan:
                    return TypeDefine.eCOLOR.eCOLOR_PLAYER2;

                case GameBoardItem.ItemColour.Green:
                    return TypeDefine.eCOLOR.eCOLOR_PLAYER3;

                case GameBoardItem.ItemColour.Red:
                    return TypeDefine.eCOLOR.eCOLOR_PLAYER4;

                case GameBoardItem.ItemColour.Yellow:
                    return TypeDefine.eCOLOR.eCOLOR_PLAYER5;
            }
        }
        else if (type == GameBoardItem.ItemType.Teleport)
        {
            switch (eColor)
            {
                case GameBoardItem.ItemColour.Blue:
                    return TypeDefine.eCOLOR.eCOLOR_TELEPORT1;

                case GameBoardItem.ItemColour.Cyan:
                    return TypeDefine.eCOLOR.eCOLOR_TELEPORT2;

                case GameBoardItem.ItemColour.Green:
                    return TypeDefine.eCOLOR.eCOLOR_TELEPORT3;

                case GameBoardItem.ItemColour.Red:
                    return TypeDefine.eCOLOR.eCOLOR_TELEPORT4;

                case GameBoardItem.ItemColour.Yellow:
                    return TypeDefine.eCOLOR.eCOLOR_TELEPORT5;
            }
        }

        return TypeDefine.eCOLOR.eCOLOR_NONE;
    }

    public static GameBoardItem.ItemColour PlayerColorToGameBoardColor(TypeDefine.eCOLOR eColor)
    {
        // Inverse of the slider/target branch of GameBoardColorToCoordinateObjectColor, so PLAYER3
        // maps back to Green; teleport and other colors return ItemColour.None.
        switch (eColor)
        {
            case TypeDefine.eCOLOR.eCOLOR_PLAYER1:
                return GameBoardItem.ItemColour.Blue;

            case TypeDefine.eCOLOR.eCOLOR_PLAYER2:
                return GameBoardItem.ItemColour.Cyan;

            case TypeDefine.eCOLOR.eCOLOR_PLAYER3:
                return GameBoardItem.ItemColour.Green;

            case TypeDefine.eCOLOR.eCOLOR_PLAYER4:
                return GameBoardItem.ItemColour.Red;

            case TypeDefine.eCOLOR.eCOLOR_PLAYER5:
                return GameBoardItem.ItemColour.Yellow;
        }

        return GameBoardItem.ItemColour.None;
    }

    public static bool AllPlayersStopped(List<CoordinateObject> arrPlayers)
    {
        foreach (CoordinateObject cob in arrPlayers)
        {
            // Mirrors AllPlayersMoving: objects without a PlayerController are ignored, and an
            // empty list counts as all stopped.
            PlayerController pc = cob.gameObject.GetComponent<PlayerController>();
            if (pc != null)
            {
                if (pc.EMoving != TypeDefine.eMOVESTATE.eMOVESTATE_STOPPED)
                    return false;
            }
        }

        return true;
    }

    public static void LoadCurrentWorldFirstMap()
    {
        // Finds the current world and takes its first map. The map ID is converted to a LogicDB
        // index and, when it is known, stored in iIndex before TiltGame loads, so
        // GetLevelDefinitions then returns that map. A world with no maps, or an unknown ID, loads
        // nothing.
        foreach (WorldObject wo in GameManager.Instance.Wmanager.ArrWorlds)
        {
            if (wo.WorldID == GameManager.Instance.CurrentWorldID)
            {
                if (wo.ArrMaps.Count > 0)
                {
                    string mapID = wo.ArrMaps[0].MapID;

                    int levelIndex = LogicDB.GetMapArrayIndex(mapID);
                    if (levelIndex >= 0)
                    {
                        iIndex = levelIndex;
                        Application.LoadLevel("TiltGame");
                        
                    }
                }
            }
        }
    }

    public static void UpdateIndexByMapId(string mapID)
    {
        // An unknown map ID gives a negative index and leaves iIndex as it was; no scene is loaded
        // here.
        int levelIndex = LogicDB.GetMapArrayIndex(mapID);
        if (levelIndex >= 0)
        {
            iIndex = levelIndex;
        }
    }

    public static void SelectNextPrevMap(int Dir)
    {
        // Without a current map there is nothing to step from, so nothing happens.
        if (GameManager.Instance.CurrentMapDef == null)
            return;

        string currentMapID = GameManager.Instance.CurrentMapDef.StringId;
        foreach (WorldObject wo in GameManager.Instance.Wmanager.ArrWorlds)
        {
            if (wo.WorldID == GameManager.Instance.CurrentWorldID)
            {
                if (wo.ArrMaps.Count > 0)
                {
                    // Position of the current map in this world's map list, or -1 when the map is
                    // not in this world.
                    int iCurrentMapID = -1;

                    for (int i = 0; i < wo.ArrMaps.Count; i++)
                    {
                        MapObject mo = wo.ArrMaps[i];
                        if (mo.MapID.Equals(currentMapID))
                        {
                            iCurrentMapID = i;
                            break;
                        }
                    }

                    // If the current map is not in this world, it falls back to the world's first
                    // map.
                    if (iCurrentMapID >= 0)
                    {
                        // Steps by Dir with wrap-around. With 4 maps, from position 0 and Dir -1
                        // the value is -1, becomes 3 after adding the count, and stays 3 after the
                        // modulo; from 3 with Dir +1 it is 4, and 4 % 4 = 0. Only one count is
                        // added to a negative value, so Dir must be no lower than minus the map
                        // count.
                        iCurrentMapID += Dir;
                        if (iCurrentMapID < 0)
                            iCurrentMapID += wo.ArrMaps.Count;

                        iCurrentMapID %= wo.ArrMaps.Count;

                        MapObject mo = wo.ArrMaps[iCurrentMapID];
                        string mapID = mo.MapID;

                        int levelIndex = LogicDB.GetMapArrayIndex(mapID);
                        if (levelIndex >= 0)
                        {
                            iIndex = levelIndex;
                            Application.LoadLevel("TiltGame");
                            
                        }
                    }
                    else
                        LoadCurrentWorldFirstMap();
                }
            }
        }
    }
}
