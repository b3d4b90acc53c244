/*
 * Holds the last move direction and the players; the list starts empty.
 */
using System.Collections.Generic;
using TypeDefine;

public class MoveData
{
    public eDIRECTION ePreviousMoveDirection;
    public List<PlayerData> arrPlayers;

    public MoveData()
    {
        arrPlayers = new List<PlayerData>();
    }
}
