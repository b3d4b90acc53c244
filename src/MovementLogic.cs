/*
 * Moves player pieces one grid step at a time on a Grid. RecalculateDestinations passes the
 * direction to every player that has a PlayerController. GetDestinationPosition uses
 * IsNextGridAvailable to test the step. That test blocks on an active wall on the side being left,
 * redirects through a teleport facing the move, checks board bounds, and rejects cells holding a
 * block or another player. On success it sets the controller's world destinations and the player's
 * grid position.
 */
using System.Collections.Generic;
using UnityEngine;
using TypeDefine;

public class MovementLogic
{
	public MovementLogic()
	{
	}

	public static void RecalculateDestinations(eDIRECTION eDirection, Grid grid)
	{
		List<CoordinateObject> arrPlayers = grid.ArrPlayers;
		foreach (CoordinateObject player in arrPlayers)
		{
			PlayerController controller = player.gameObject.GetComponent<PlayerController>();
			if (controller != null)
				controller.Move(eDirection);
		}
	}

	/// <summary>
	/// A cell is free only if no block and no player has exactly these coordinates.
	/// </summary>
	public static bool IsGridAvailable(Grid grid, int gridX, int gridY)
	{
		List<CoordinateObject> arrBlocks = grid.ArrBlocks;
		foreach (CoordinateObject block in arrBlocks)
		{
			if (block.posY == gridY && block.posX == gridX)
			{
				return false;
			}
		}
		List<CoordinateObject> arrPlayers = grid.ArrPlayers;
		foreach (CoordinateObject player in arrPlayers)
		{
			if (player.posY == gridY && player.posX == gridX)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Up increases Y and down decreases it; any other direction leaves both values unchanged.
	/// </summary>
	public static void GetNextGridPos(Grid grid, eDIRECTION direction, ref int gridX, ref int gridY)
	{
		int stepX = 0;
		int stepY = 0;
		switch (direction)
		{
			case eDIRECTION.eDIRECTION_LEFT:
				stepX--;
				break;
			case eDIRECTION.eDIRECTION_RIGHT:
				stepX++;
				break;
			case eDIRECTION.eDIRECTION_UP:
				stepY++;
				break;
			case eDIRECTION.eDIRECTION_DOWN:
				stepY--;
				break;
			
		}
		gridX += stepX;
		gridY += stepY;
	}

	public static bool IsNextGridAvailable(Grid grid, eDIRECTION direction, ref int gridX, ref int gridY, ref bool bTeleport)
	{
		// The wall check comes first, so an active wall on this side also stops a teleport.
		BlockWallObject wall = grid.GetWall(gridX, gridY, direction);
		if (wall != null && wall.EState == eSTATE.eSTATE_ACTIVE)
		{
			return false;
		}
		int nextX = gridX;
		int nextY = gridY;
		GetNextGridPos(grid, direction, ref nextX, ref nextY);
		bTeleport = false;
		foreach (TeleportObject teleport in grid.ArrTeleports)
		{
			// A teleport fires only when the player stands on its cell and its EDirection equals
			// the move. The first match wins, and the target replaces the neighbour cell.
			if (teleport.posX == gridX && teleport.posY == gridY)
			{
				if (direction == eDIRECTION.eDIRECTION_LEFT && teleport.EDirection == eDIRECTION.eDIRECTION_LEFT)
				{
					bTeleport = true;
				}
				if (direction == eDIRECTION.eDIRECTION_RIGHT && teleport.EDirection == eDIRECTION.eDIRECTION_RIGHT)
				{
					bTeleport = true;
				}
				if (direction == eDIRECTION.eDIRECTION_UP && teleport.EDirection == eDIRECTION.eDIRECTION_UP)
				{
					bTeleport = true;
				}
				if (direction == eDIRECTION.eDIRECTION_DOWN && teleport.EDirection == eDIRECTION.eDIRECTION_DOWN)
				{
					bTeleport = true;
				}
				if (bTeleport)
				{
					nextX = teleport.TargetX;
					nextY = teleport.TargetY;
					break;
				}
			}
		}
		// Out-of-board targets fail and clear bTeleport, even after a teleport.
		if (nextX < 0 || nextY < 0 || nextX >= grid.XTiles || nextY >= grid.ZTiles)
		{
			bTeleport = false;
			return false;
		}
		// gridX and gridY are changed only when the target cell is free.
		bool result = IsGridAvailable(grid, nextX, nextY);
		if (result)
		{
			gridX = nextX;
			gridY = nextY;
		}
		else
		{
			bTeleport = false;
		}
		return result;
	}

	/// <summary>
	/// Grid Y maps to world z. Returns false and leaves the controller unchanged when the step is
	/// blocked.
	/// </summary>
	public static bool GetDestinationPosition(PlayerController controller, Grid grid)
	{
		Vector3 vDestination = controller.VDestination;
		bool bTeleport = false;
		int gridX = controller.playerObject.posX;
		int gridY = controller.playerObject.posY;

		if (IsNextGridAvailable(grid, controller.Direction, ref gridX, ref gridY, ref bTeleport))
		{
			vDestination.x += (gridX - controller.playerObject.posX) * grid.distanceBetweenTiles;
			vDestination.z += (gridY - controller.playerObject.posY) * grid.distanceBetweenTiles;
			controller.BTeleporting = bTeleport;
			// A teleport keeps two targets. The target cell's offset goes to VTeleportDestination,
			// and the plain one-step neighbour goes to VDestination. At (1,2) moving right with
			// tile distance 2 and target (4,2), x gains 6 and 2 respectively.
			if (bTeleport)
			{
				controller.VTeleportDestination = vDestination;
				vDestination = controller.VDestination;

				int i = controller.playerObject.posX;
				int j = controller.playerObject.posY;
				GetNextGridPos(grid, controller.Direction, ref i, ref j);

				vDestination.x += (i - controller.playerObject.posX) * grid.distanceBetweenTiles;
				vDestination.z += (j - controller.playerObject.posY) * grid.distanceBetweenTiles;
				controller.VDestination = vDestination;
			}
			else
			{
				controller.VDestination = vDestination;
			}
			// The grid position becomes the final cell, which is the teleport target when
			// teleporting.
			controller.playerObject.posX = gridX;
			controller.playerObject.posY = gridY;
			return true;
		}
		return false;
	}
}
