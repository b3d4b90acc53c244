/*
 * Models one board piece: a blocker, laser wall, slider, target, teleport or button, with its
 * position, colour and per-move state, and converts between colour letters and ItemColour values.
 * Clone builds a copy by reflection: it copies every public field except NextMove and
 * affectedItems directly, so references such as Shadow are shared. It then copies the fields of
 * those two objects into the clone's own fresh instances. The lists and items inside them stay
 * shared with the original.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

public class GameBoardItem
{
    public int Id;
	public ItemType Type;
	public ItemColour Colour;
    public TeleportDirectionEnum TeleportDirection;
	public Vector3 Position;
    public MoveStep NextMove = new MoveStep();
    public AffectedItems affectedItems = new AffectedItems();
    public bool HasBeenRemoved;
    public bool IsOpened;
    public GameObject Shadow;
    
    public enum ItemColour
    {
        None,
        Blue,
        Cyan,
        Green,
        Red,
        Yellow
    }

    public enum ItemType
    {
        Blocker,
        LaserWall,
        Slider,
        Target,
        Teleport,
        Button
    }

    public enum TeleportDirectionEnum
    {
        Vertical,
        Horizontal
    }

    public enum GameOverType
	{
		None,
		Win,
		Lose
	}
    
    /// <summary>
    /// Takes an int so that StringReader.Read and Peek results can be passed straight in; any other
    /// letter, or -1 at the end of input, gives None.
    /// </summary>
    public static ItemColour LetterToColour(int c)
    {
        switch (c)
        {
            case 'G':
                return ItemColour.Green;
            case 'R':
                return ItemColour.Red;
            case 'B':
                return ItemColour.Blue;
            case 'Y':
                return ItemColour.Yellow;
            case 'C':
                return ItemColour.Cyan;
            default:
                return ItemColour.None;
        }
    }
    
    /// <summary>
    /// Inverse of LetterToColour for the five colours; None gives '?'. These letters match
    /// LogicDB.ColourLetters.
    /// </summary>
    public static char ColourToLetter(ItemColour colour)
    {
        switch (colour)
        {
            case ItemColour.Green:
                return 'G';
            case ItemColour.Red:
                return 'R';
            case ItemColour.Blue:
                return 'B';
            case ItemColour.Yellow:
                return 'Y';
            case ItemColour.Cyan:
                return 'C';
            default:
                return '?';
        }
    }

    public enum MoveType
    {
		None,
        Slide,
        Teleport,
        BadDrop,
        OkDrop,
    }

	public enum MoveEndType
	{
		None,
		EndWall,
		EndBlocker,
		EndLaserWall,
		EndSlider,
		EndTarget,
	}

    public GameBoardItem Clone()
    {
        var clone = new GameBoardItem();
        // Fields are excluded by name, so any field not named here is copied as a plain value or a
        // shared reference.
        foreach (var field in typeof(GameBoardItem).GetFields().Where(info => new[]{"affectedItems", "NextMove"}.All(s => info.Name != s)))
        {
            field.SetValue(clone, field.GetValue(this));
        }
        foreach (var field in typeof(MoveStep).GetFields())
        {
            field.SetValue(clone.NextMove, field.GetValue(NextMove));
        }
        foreach (var field in typeof(AffectedItems).GetFields())
        {
            field.SetValue(clone.affectedItems, field.GetValue(affectedItems));
        }
        return clone;
    }
}

public class AffectedItems
{
    /// <summary>
    /// Starts at -1 rather than 0, because 0 is a real Id as LogicDB.GetLevel numbers items from 0.
    /// </summary>
    public int SliderId = -1;
    public GameBoardItem Target;
    public GameBoardItem Teleport;
    /// <summary>
    /// Both wall lists are null unless set; LogicDB.GetLevel creates them only for Button items.
    /// </summary>
    public List<GameBoardItem> OpenedWalls;
    public List<GameBoardItem> ClosedWalls;
}
