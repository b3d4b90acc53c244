/*
 * Keeps the loaded level records and the best-moves byte table in static state and turns them into
 * playable data. UpdateLevels must run first: it stores the byte table and inserts or replaces
 * records by Id. GetLevel parses a record's dash-separated Id string into board dimensions and
 * items, using LetterToVector to turn one character into a cell. GetNextMove builds a key from the
 * current movers' colours and cells via XYToLetter. FindSolution then looks that key up in the
 * level's slice of the byte table, giving a hint direction and repeat count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using TypeDefine;
using UnityEngine;

public static class LogicDB
{
    /// <summary>
    /// Result of GetNextMove; distance holds the repeat-count byte, or -1 when no record was read.
    /// </summary>
    public class HintInfo {
        public eDIRECTION direction;
        public int distance;
        
        public HintInfo(eDIRECTION direction, int distance) {
            this.direction = direction;
            this.distance = distance;
        }
    }
    /// <summary>
    /// Letters accepted as a slider colour at the start of an Id part, and as the optional colour
    /// after '*'.
    /// </summary>
    public static readonly string ColourLetters = "RGBYC";
    // Need to sort by priority of colours (topmost first, left to right)

    public static readonly List<GameDBDef> LevelsNew = new List<GameDBDef>();
	/// <summary>
	/// Null until UpdateLevels runs; FindSolution reads its Length, so it must be set before any
	/// hint is asked for.
	/// </summary>
	public static byte[] bestMovesBytes = null;

    /// <summary>
    /// Cells are numbered row by row from the top-left: 'a'..'z' are cells 0..25 and '0'..'9' are
    /// cells 26..35. The result uses x = num % width and y = height-1-num/width, so y grows upward.
    /// On a 5x5 board, 'h' is 7, giving (2,3). Any other character, including -1 at end of input,
    /// gives (0,0,0).
    /// </summary>
    private static Vector3 LetterToVector(int c, Vector3 boardDim)
    {
        int num;
        if (c >= 97 && c <= 122)
        {
            num = c - 97;
        }
        else if (c >= 48 && c <= 57)
        {
            num = 26 + c - 48;
        }
        else
        {
            return new Vector3();
        }
        
        return new Vector3(num%(int) boardDim.x, ((int) boardDim.y)-1-num/(int) boardDim.x);
    }

    /// <summary>
    /// Inverse of LetterToVector for a board position: cells 0..25 map to 'a'..'z', cells 26..35 to
    /// '0'..'9', and from cell 36 on the result is '?'.
    /// </summary>
    public static char XYToLetter(int posX, int posY, Vector3 boardDim)
    {
        // Flips y back to a top-down row number. On a 5x5 board, (2,3) gives 5*(5-3-1)+2 = 7,
        // which is 'h'.
        int c = (int)boardDim.x * ((int)boardDim.y - posY-1) + posX;

        if (c <= 25)
        {
            return (char) (97 + c);
        }

        if (c <= 35)
        {
            return (char) (48 + c - 26);
        }

        return '?';
    }

    /// <summary>
    /// Linear search that returns the index of the first record whose Id matches, or -1.
    /// </summary>
    public static int GetMapArrayIndex(string mapID)
    {
        var count = 0;
        foreach (var item in LevelsNew)
        {
            if (item.Id.Equals(mapID))
            {
                return count;
            }
            count++;
        }
        return -1;
    }
    
    /// <summary>
    /// The byte table is replaced as a whole on every call. A record with an existing Id is removed
    /// and re-added at the end, so its index changes. If arrayDef repeats an Id, the later entry
    /// wins.
    /// </summary>
    public static void UpdateLevels(GameDBDef[] arrayDef, byte[] solutionData)
    {
		bestMovesBytes = solutionData;
        foreach (var item in arrayDef)
        {
            var mapIndex = GetMapArrayIndex(item.Id);
            //remove existed item
            if (mapIndex != -1)
                LevelsNew.RemoveAt(mapIndex);

            LevelsNew.Add(item);
        }
    }
    
    /// <summary>
    /// Returns null when num is past the end or the Id has no '-'.
    /// </summary>
    public static LevelDef GetLevel(int num)
    {
        if (num >= LevelsNew.Count)
            return null;

        var leveldef = new LevelDef
            { StringId = LevelsNew[num].Id, ShortestSolution = LevelsNew[num].Solution, Name = LevelsNew[num].Name, BestMovesOffset = LevelsNew[num].BestMovesOffset, BestMovesLen = LevelsNew[num].BestMovesLen };
        // Parts are separated by '-'. For "4x3-Gab", the first part sets width 4 and height 3 and
        // is dropped, leaving "Gab". At least two parts are needed even without dimensions.
        var parts = leveldef.StringId.Split(new []{"-"}, StringSplitOptions.None).ToList();
        if (parts.Count <= 1)
        {
            return null;
        }
        var dimensions = parts.First().Split(new[] { "x" }, StringSplitOptions.None);
        int w, h;
        if (dimensions.Length > 1 && int.TryParse(dimensions.First(), out w) && int.TryParse(dimensions.Last(), out h))
        {
            leveldef.BoardDimensions = new Vector3(w,h);
            parts.RemoveAt(0);
        }
        else
        {
            // If the first part is not "WxH", the board is 5x5 and that part stays in the list and
            // is parsed as an item.
            leveldef.BoardDimensions = new Vector3(5,5);
        }

        // The nth teleport pair in each direction gets Blue, Cyan, then Green. Horizontal and
        // vertical pairs are counted separately, so one of each can share a colour.
        var teleportColours = new[] {GameBoardItem.ItemColour.Blue, GameBoardItem.ItemColour.Cyan, GameBoardItem.ItemColour.Green};
        var horTeleportsCount = 0;
        var verTeleportsCount = 0;

        foreach (var part in parts)
        {
            using (var reader = new StringReader(part))
            {
                var symbol = reader.Read();
                switch (symbol)
                {
                    // Format: 'T', a direction letter, then two cell letters. The first teleport
                    // sits one cell along the arrow from its letter, the second one cell against
                    // it. For "Traj" on 5x5, 'a' (0,4) gives (1,4) and 'j' (4,3) gives (3,3).
                    case 'T':
                        Vector3 arrowShift;
                        GameBoardItem.TeleportDirectionEnum direction;
                        switch (reader.Read())
                        {
                            case 'u':
                                arrowShift = Vector3.up;
                                direction = GameBoardItem.TeleportDirectionEnum.Vertical;
                                break;
                            case 'r':
                                arrowShift = Vector3.right;
                                direction = GameBoardItem.TeleportDirectionEnum.Horizontal;
                                break;
                            case 'd':
                                arrowShift = Vector3.down;
                                direction = GameBoardItem.TeleportDirectionEnum.Vertical;
                                break;
                            case 'l':
                                arrowShift = Vector3.left;
                                direction = GameBoardItem.TeleportDirectionEnum.Horizontal;
                                break;
                            default:
                                // An unknown direction letter throws and aborts parsing of the
                                // whole level.
                                throw new ArgumentOutOfRangeException();
                        }
                        
                        var posA = LetterToVector(reader.Read(), leveldef.BoardDimensions) + arrowShift;
                        var posB = LetterToVector(reader.Read(), leveldef.BoardDimensions) - arrowShift;
                        
                        // The limit checks below keep this index within 0..2 for teleportColours.
                        var colourSymbol = 0;
                        switch (direction)
                        {
                            case GameBoardItem.TeleportDirectionEnum.Horizontal:
                                if (horTeleportsCount >= 3)
                                    throw new Exception("Too many horizontal teleports");
                                colourSymbol = horTeleportsCount;
                                horTeleportsCount++;
                                break;
                            case GameBoardItem.TeleportDirectionEnum.Vertical:
                                if (verTeleportsCount >= 3)
                                    throw new Exception("Too many vertical teleports");
                                colourSymbol = verTeleportsCount;
                                verTeleportsCount++;
                                break;
                        }
                        leveldef.Items.Add(new GameBoardItem
                        {
                            Position = posA,
                            Type = GameBoardItem.ItemType.Teleport,
                            Colour = teleportColours[colourSymbol],
                            TeleportDirection = direction
                        });
                        leveldef.Items.Add(new GameBoardItem
                        {
                            Position = posB,
                            Type = GameBoardItem.ItemType.Teleport,
                            Colour = teleportColours[colourSymbol],
                            TeleportDirection = direction
                        });
                        break;
                    // Format: 'W', a state character, the button cell or '+', the wall cell, then
                    // a side letter n/e/s/w. The wall is placed half a cell toward that side, so
                    // cell (2,3) with 'e' gives (2.5,3).
                    case 'W':
                        var laserWallState = reader.Read();
                        var interactionSymbol = reader.Read();
                        // For '+' this is the zero vector, but it is only used when there is a
                        // button.
                        var buttonTargetPos = LetterToVector(interactionSymbol, leveldef.BoardDimensions);
                        var laserPosition = LetterToVector(reader.Read(), leveldef.BoardDimensions);
                        Vector3 wallShift;
                        switch (reader.Read())
                        {
                            case 'n':
                                wallShift = Vector3.up;
                                break;
                            case 'e':
                                wallShift = Vector3.right;
                                break;
                            case 's':
                                wallShift = Vector3.down;
                                break;
                            case 'w':
                                wallShift = Vector3.left;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        var gameBoardItem = new GameBoardItem {Position = laserPosition + wallShift*0.5f, Type = GameBoardItem.ItemType.LaserWall};
                        leveldef.Items.Add(gameBoardItem);
                        // With '+' in the button slot, the wall is added closed and is not linked
                        // to any button.
                        if (interactionSymbol != Convert.ToInt32('+'))
                        {
                            // Walls with the same button cell reuse one button, which is added
                            // to Items only once.
                            var button = leveldef.Items.FirstOrDefault(item => item.Type == GameBoardItem.ItemType.Button && item.Position == buttonTargetPos) ?? new GameBoardItem
                            {
                                Position = buttonTargetPos,
                                Type = GameBoardItem.ItemType.Button,
                                affectedItems = new AffectedItems
                                {
                                    OpenedWalls = new List<GameBoardItem>(),
                                    ClosedWalls = new List<GameBoardItem>()
                                }
                            };
                            // Contains uses reference equality here, so a reused button is not
                            // added twice.
                            if (!leveldef.Items.Contains(button))
                                leveldef.Items.Add(button);
                            // State '+' starts the wall opened and lists it in OpenedWalls, '!'
                            // lists it in ClosedWalls. Any other state leaves the wall unlinked,
                            // though the button is still added.
                            switch (laserWallState)
                            {
                                case '+':
                                    gameBoardItem.IsOpened = true;
                                    button.affectedItems.OpenedWalls.Add(gameBoardItem);
                                    break;
                                case '!':
                                    button.affectedItems.ClosedWalls.Add(gameBoardItem);
                                    break;
                            }
                        }
                        break;
                    case 'X':
                        // Peek returns -1 at the end of the part, so every remaining character
                        // becomes a blocker cell.
                        while (reader.Peek()>0)
                        {
                            var position = LetterToVector(reader.Read(), leveldef.BoardDimensions);
                            leveldef.Items.Add(new GameBoardItem
                            {
                                Position = position,
                                Type = GameBoardItem.ItemType.Blocker
                            });
                        }
                        break;
                    // The colour letter is optional: "*Rab" makes two red targets, while in "*ab"
                    // 'a' is read as a cell and both targets get colour None.
                    case '*':
                        var targetColour = GameBoardItem.LetterToColour(reader.Peek());
                        if (ColourLetters.Contains((char)reader.Peek()))
                            reader.Read();
                        while (reader.Peek() > 0)
                        {
                            var position = LetterToVector(reader.Read(), leveldef.BoardDimensions);
                            leveldef.Items.Add(new GameBoardItem
                            {
                                Position = position,
                                Type = GameBoardItem.ItemType.Target,
                                Colour = targetColour
                            });
                        }
                        break;
                    default:
                        // Parts starting with any other unrecognised character are ignored.
                        if (!ColourLetters.Contains((char)symbol))
                            break;
                        //slider
                        var sliderColour = GameBoardItem.LetterToColour(symbol);
                        while (reader.Peek() > 0)
                        {
                            var position = LetterToVector(reader.Read(), leveldef.BoardDimensions);
                            leveldef.Items.Add(new GameBoardItem
                            {
                                Position = position,
                                Type = GameBoardItem.ItemType.Slider,
                                Colour = sliderColour
                            });
                        }
                        break;
                }
            }
        }

        // Ids follow list order after all parts are parsed, so they depend on the part order in
        // the Id string. A shared button comes right after the first wall that names it.
        leveldef.Items = leveldef.Items.Select((item, i) =>
        {
            item.Id = i;
            return item;
        }).ToList();
        
        return leveldef;
    }

	/// <summary>
	/// Records in the slice are laid out as a leading byte, a direction letter, a repeat count, the
	/// key bytes, and a 255 terminator. The terminator of one record is the leading byte of the
	/// next.
	/// </summary>
	public static int FindSolution(string movablesId, int BestMovesOffset, int BestMovesLen)
	{
		byte RecordSeparatorChar = 255;

		int index = BestMovesOffset;
		// Using >= keeps the terminator read at the very end of the slice inside the array.
		if (BestMovesOffset + BestMovesLen >= bestMovesBytes.Length)
		{
			return -1;
		}
		while (index < BestMovesOffset + BestMovesLen)
		{
			// Check valid record length
			bool solutionMatches = true;
			// A record too short to hold the key plus its terminator cannot match.
			if (solutionMatches && index + 3 + movablesId.Length > BestMovesOffset + BestMovesLen)
			{
				solutionMatches = false;
			}

			// Compare objects
			if (solutionMatches)
			{
				for (int i = 0; i < movablesId.Length; i++)
				{
					// Bytes are compared to chars, so keys must be single-byte ASCII, as the
					// letters built in GetNextMove are.
					if (bestMovesBytes[index + 3 + i] != movablesId[i])
					{
						solutionMatches = false;
						break;
					}
				}
			}

			// Check terminating char
			if (solutionMatches && bestMovesBytes[index + 3 + movablesId.Length] != RecordSeparatorChar)
			{
				solutionMatches = false;
			}

			// A returned index points at the record's leading byte, so the direction is at +1 and
			// the count at +2. Otherwise the do-while moves at least one byte and stops on the
			// next 255 or at the slice end.
			if (solutionMatches)
				return index;

			// Skip to next record
			do
				++index;
			while (index < BestMovesOffset + BestMovesLen && bestMovesBytes[index] != RecordSeparatorChar);
		}

		return -1;
	}

    /// <summary>
    /// Reads GridLogic.LastLevelDef, so a level must already be loaded.
    /// </summary>
    public static HintInfo GetNextMove(MoveData data)
    {
	    eDIRECTION direction = eDIRECTION.eDIRECTION_NONE;
	    int repeatCount = -1;

        var level = GridLogic.LastLevelDef;
		var sortedIdList = new List<PlayerData>(data.arrPlayers);
		// Players are sorted by colour enum value, then top row first (higher posY), then left to
		// right. The *100 weighting keeps rows apart while posX stays below 100.
		sortedIdList.Sort((x, y) =>
		{
			if (x.color == y.color)
			{
				int xo = -x.posY * 100 + x.posX;
				int yo = -y.posY * 100 + y.posX;
	
				return xo.CompareTo(yo);
			}

			return x.color.CompareTo(y.color);
		});

		string movablesId = string.Empty;
		StringBuilder sb = new StringBuilder();
		GameBoardItem.ItemColour prevColor = GameBoardItem.ItemColour.None;
		int i = 0;
		foreach (PlayerData player in sortedIdList)
		{
			// The i == 0 check emits a letter even when the first colour is None, which equals the
			// starting prevColor. A colour letter is written once per run of one colour. Example
			// on 5x5: green (1,1) and red (0,4),(2,3) give "GqRah".
			if (player.color != prevColor || i == 0)
			{
				prevColor = player.color;
				sb.Append(GameBoardItem.ColourToLetter(player.color));
			}

			sb.Append(XYToLetter(player.posX, player.posY, level.BoardDimensions));
			i++;
		}
		movablesId = sb.ToString();

		// A level with no best-moves slice gets NA and a count of -1.
		if (level.BestMovesLen == 0)
		{
			direction = eDIRECTION.eDIRECTION_NA;
		}
		else
		{
			var idx = FindSolution(movablesId, level.BestMovesOffset, level.BestMovesLen);
			if (idx < 0)
			{
				// A key with no record gets NONE and a count of -1.
				UnityEngine.Debug.Log("No soln for " + movablesId + ", id " + level.StringId);
				direction = eDIRECTION.eDIRECTION_NONE;
			}
			else
			{
				// The count is a raw byte, 0..255. An unknown direction letter gives NONE but
				// keeps the count.
				var dir = (char)bestMovesBytes[idx + 1];
				repeatCount = bestMovesBytes[idx + 2];

				switch (dir)
				{
					case 'U': direction = eDIRECTION.eDIRECTION_UP; break;
					case 'D': direction = eDIRECTION.eDIRECTION_DOWN; break;
					case 'L': direction = eDIRECTION.eDIRECTION_LEFT; break;
					case 'R': direction = eDIRECTION.eDIRECTION_RIGHT; break;
					default: direction = eDIRECTION.eDIRECTION_NONE; break;
				}
			}
		}
		
        return new HintInfo(direction, repeatCount);
    }
}
