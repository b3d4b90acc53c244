// The host's part of a run: it loads the SplashScreen scene, runs frames at a fixed 1/30 s and
// hands the player's commands to the scripts (click, swipe, key, wait, show, prefs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the game from text commands. Each command that acts (click, swipe, key) is followed by
/// Settle; show and prefs only read state.
/// </summary>
public class Session
{
    /// <summary>Seconds a player waits after each command to see its result, and the most.</summary>
    public float MinSettle = 2.5f;
    /// <summary>
    /// The cap wins over Busy, so Settle ends here even while something is still pending.
    /// </summary>
    public float MaxSettle = 10f;

    /// <summary>
    /// Scenes must be registered before LoadLevel can resolve "SplashScreen". One Step runs before
    /// the first Settle.
    /// </summary>
    public Session(float minSettle = 2.5f)
    {
        MinSettle = minSettle;
        Engine.Reset();
        Scenes.Register();
        Application.LoadLevel("SplashScreen");
        Engine.Step();
        Settle();
    }

    /// <summary>
    /// True while a scene load, an Invoke or a Start is pending, while a SplashScreen exists, or
    /// while any Grid is not ready for a move.
    /// </summary>
    public bool Busy
    {
        get
        {
            return Engine.PendingScene != null || Engine.PendingInvokes > 0 || Engine.PendingStarts > 0
                || Object.FindObjectOfType<SplashScreen>() != null
                || Object.FindObjectsOfType<Grid>().Any(g => !g.BMovementReady);
        }
    }

    /// <summary>
    /// The 0.001 margin guards against float error. At 1/30 s a frame, "wait 0.1" steps at t = 0,
    /// 0.033 and 0.067, then stops, giving 3 frames.
    /// </summary>
    public void Frames(float seconds)
    {
        for (float t = 0; t < seconds - 0.001f && !Engine.QuitRequested; t += Engine.FrameTime)
            Engine.Step();
    }

    /// <summary>
    /// Runs at least MinSettle (75 frames at the default 2.5 s), keeps going while Busy, and never
    /// goes past MaxSettle or past a quit.
    /// </summary>
    public void Settle()
    {
        for (float t = 0; (t < MinSettle || Busy) && t < MaxSettle && !Engine.QuitRequested; t += Engine.FrameTime)
            Engine.Step();
    }

    /// <summary>Runs one command line; false once the game has quit.</summary>
    public bool Run(string line)
    {
        // Splits off only the first word. For example, "click World1/3" gives command "click" and
        // argument "World1/3".
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        switch (parts[0])
        {
            case "":
                return true;
            case "click":
                if (!Click(arg))
                    Console.WriteLine("no button " + arg);
                break;
            case "swipe":
                // Only the first character counts. An empty argument becomes ' ', which moves
                // nothing on the board but is sent as a downward touch swipe elsewhere.
                Swipe(arg.Length > 0 ? arg[0] : ' ');
                break;
            case "key":
                KeyCode key;
                // Key names are matched without regard to case.
                if (!Enum.TryParse(arg, true, out key))
                {
                    Console.WriteLine("no key " + arg);
                    return true;
                }
                Engine.PressKey(key);
                Engine.Step();
                break;
            case "wait":
                // A text that is not a number makes float.Parse throw out of Run. Wait does not
                // Settle afterwards.
                Frames(float.Parse(arg, CultureInfo.InvariantCulture));
                return !Engine.QuitRequested;
            case "show":
                Console.Write(Show());
                return true;
            case "prefs":
                Console.WriteLine(Prefs());
                return true;
            default:
                Console.WriteLine("unknown command: " + line);
                return true;
        }
        // Click, swipe and key all end here, so the player sees their result after Settle.
        Settle();
        return !Engine.QuitRequested;
    }

    /// <summary>On screen: active, not in a hidden popup or a faded page, and of a popup in its
    /// little state only the direct children.</summary>
    static bool Visible(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            PopupLogic popup = t.GetComponent<PopupLogic>();
            CanvasGroup page = t.GetComponent<CanvasGroup>();
            if (!t.gameObject.activeSelf || page != null && page.alpha <= 0 || popup != null && !Shows(popup, go.transform.parent == t || go.transform == t))
                return false;
        }
        return true;
    }

    static bool Shows(PopupLogic popup, bool directChild)
    {
        // In the little state, only the popup object itself and its direct children count as
        // shown.
        return popup.EState == TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOW || popup.EState == TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOWLITTLE && directChild;
    }

    static List<Button> VisibleButtons()
    {
        // A button must be enabled as well as visible.
        return Object.FindObjectsOfType<Button>().Where(b => b.enabled && Visible(b.gameObject)).ToList();
    }

    /// <summary>A button is named by its object's name, or where that repeats, by its parent's name
    /// and its place among the parent's buttons of that name (a world's level buttons: World1/3).</summary>
    static string Label(Button b, List<Button> all)
    {
        // Uniqueness is checked only among the visible buttons passed in.
        if (all.Count(o => o.name == b.name) == 1)
            return b.name;
        // Siblings are the buttons with the same name under the same parent, numbered from 1.
        List<Button> siblings = b.transform.parent.GetComponentsInChildren<Button>().Where(o => o.name == b.name && o.transform.parent == b.transform.parent).ToList();
        return b.transform.parent.name + "/" + (siblings.IndexOf(b) + 1);
    }

    public bool Click(string name)
    {
        List<Button> buttons = VisibleButtons();
        // The exact object name is tried first, then the computed label, so a repeated name can
        // only be reached as parent/index.
        Button button = buttons.FirstOrDefault(b => b.name == name) ?? buttons.FirstOrDefault(b => Label(b, buttons) == name);
        if (button == null)
            return false;
        button.onClick.Invoke();
        return true;
    }

    static Grid GameGrid()
    {
        // Picks the game board by its name, so the PreviewGrid instance is never chosen.
        return Object.FindObjectsOfType<Grid>().FirstOrDefault(g => g.name == "Grid");
    }

    /// <summary>In the game the direction goes to Grid.Move, unless a popup in its full state covers
    /// the board and takes the touch; elsewhere it is a touch swipe.</summary>
    public void Swipe(char direction)
    {
        Grid grid = GameGrid();
        if (grid != null)
        {
            // A popup in the full show state takes the swipe, and the board does not move.
            if (Object.FindObjectsOfType<PopupLogic>().Any(p => p.EState == TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOW))
                return;
            switch (direction)
            {
                case 'l': grid.Move(TypeDefine.eDIRECTION.eDIRECTION_LEFT); break;
                case 'r': grid.Move(TypeDefine.eDIRECTION.eDIRECTION_RIGHT); break;
                case 'u': grid.Move(TypeDefine.eDIRECTION.eDIRECTION_UP); break;
                case 'd': grid.Move(TypeDefine.eDIRECTION.eDIRECTION_DOWN); break;
            }
            return;
        }
        // Starts at screen centre and moves in two 150-pixel steps over four frames (Began, Moved,
        // Moved, Ended); 'r' ends at centre plus (300,0). Positive y is up.
        Vector2 from = new Vector2(Screen.width / 2, Screen.height / 2);
        Vector2 step = direction == 'l' ? new Vector2(-150, 0) : direction == 'r' ? new Vector2(150, 0)
            : direction == 'u' ? new Vector2(0, 150) : new Vector2(0, -150);
        Engine.SetTouches(new Touch { phase = TouchPhase.Began, position = from });
        Engine.Step();
        Engine.SetTouches(new Touch { phase = TouchPhase.Moved, position = from + step });
        Engine.Step();
        Engine.SetTouches(new Touch { phase = TouchPhase.Moved, position = from + step * 2 });
        Engine.Step();
        Engine.SetTouches(new Touch { phase = TouchPhase.Ended, position = from + step * 2 });
        Engine.Step();
    }

    public string Show()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("scene: " + Engine.CurrentScene);
        List<Button> buttons = VisibleButtons();
        // Only root objects start a walk; Describe recurses from each of them.
        foreach (GameObject root in Engine.SceneObjects().Where(go => go.transform.parent == null))
            Describe(root, sb, buttons);
        return sb.ToString();
    }

    static void Describe(GameObject go, StringBuilder sb, List<Button> buttons)
    {
        // An invisible object hides its whole subtree, so the walk stops here.
        if (!Visible(go))
            return;
        PopupLogic popup = go.GetComponent<PopupLogic>();
        if (popup != null)
            sb.AppendLine("popup " + go.name + ": " + popup.EState.ToString().Replace("ePOPUPSTATE_", string.Empty).ToLower());
        Text text = go.GetComponent<Text>();
        if (text != null && text.enabled)
            sb.AppendLine("text " + go.name + ": " + text.text.Replace("\n", " "));
        Image image = go.GetComponent<Image>();
        if (image != null && image.enabled)
            sb.AppendLine("image " + go.name + (image.sprite != null ? ": " + image.sprite.name : string.Empty));
        Button button = go.GetComponent<Button>();
        if (button != null && button.enabled)
            sb.AppendLine("button " + Label(button, buttons));
        AudioSource music = go.GetComponent<AudioSource>();
        if (music != null && music.isPlaying)
            sb.AppendLine("music " + music.clip.name);
        Animator animator = go.GetComponent<Animator>();
        // Popups already print their state, so their Animator is not printed.
        if (animator != null && animator.CurrentState != null && popup == null)
            sb.AppendLine("animation " + go.name + ": " + animator.CurrentState);
        Grid grid = go.GetComponent<Grid>();
        if (grid != null)
        {
            DescribeBoard(grid, sb);
            // A board is printed as a list of cells instead of walking the pieces' child objects.
            return;
        }
        foreach (Transform child in go.transform)
            Describe(child.gameObject, sb, buttons);
    }

    static string Cell(CoordinateObject o)
    {
        return "(" + o.posX + "," + o.posY + ")";
    }

    static string Colour(TypeDefine.eCOLOR color)
    {
        // The piece colour is mapped to the board's colour before printing, so pieces and goals
        // are printed in the same terms.
        return GridLogic.PlayerColorToGameBoardColor(color).ToString().ToLower();
    }

    static void DescribeBoard(Grid grid, StringBuilder sb)
    {
        // Prints nothing while the grid has no players or is hidden.
        if (grid.ArrPlayers == null || grid.BGridHidden)
            return;
        sb.AppendLine("board " + grid.name + " " + grid.XTiles + "x" + grid.ZTiles + " (x right, y up)");
        foreach (CoordinateObject o in grid.ArrPlayers)
            sb.AppendLine("  piece " + o.gameObject.name + " " + Colour(o.color) + " at " + Cell(o));
        foreach (CoordinateObject o in grid.ArrGoals)
            sb.AppendLine("  goal " + Colour(o.color) + " at " + Cell(o));
        foreach (CoordinateObject o in grid.ArrBlocks)
            sb.AppendLine("  blocker at " + Cell(o));
        foreach (TeleportObject o in grid.ArrTeleports)
            sb.AppendLine("  teleport " + o.EDirection.ToString().Replace("eDIRECTION_", string.Empty).ToLower() + " at " + Cell(o) + " to (" + o.TargetX + "," + o.TargetY + ")");
        // Walls and floor buttons are read from private fields.
        foreach (BlockWallObject o in Private<List<BlockWallObject>>(grid, "arrBlockWalls"))
            sb.AppendLine("  wall " + o.EDirection.ToString().Replace("eDIRECTION_", string.Empty).ToLower() + " of " + Cell(o) + (o.EState == TypeDefine.eSTATE.eSTATE_ACTIVE ? " closed" : " open"));
        foreach (ButtonObject o in Private<List<ButtonObject>>(grid, "arrButtons"))
            sb.AppendLine("  button at " + Cell(o) + (o.EState == TypeDefine.eSTATE.eSTATE_ACTIVE ? " pressed" : string.Empty));
    }

    static T Private<T>(object owner, string field)
    {
        // If the field does not exist, GetField returns null and this throws
        // NullReferenceException.
        return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }

    public string Prefs()
    {
        // Prints "{}" when no prefs file has been written yet.
        return File.Exists(PlayerPrefs.FilePath) ? File.ReadAllText(PlayerPrefs.FilePath) : "{}";
    }
}
