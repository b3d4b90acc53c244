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
		foreach (CoordinateObject current in arrPlayers)
		{
			PlayerController component = current.gameObject.GetComponent<PlayerController>();
			if (component != null)
				component.Move(eDirection);
		}
	}

	public static bool IsGridAvailable(Grid grid, int gridX, int gridY)
	{
		List<CoordinateObject> arrBlocks = grid.ArrBlocks;
		foreach (CoordinateObject current in arrBlocks)
		{
			if (current.posY == gridY && current.posX == gridX)
			{
				return false;
			}
		}
		List<CoordinateObject> arrPlayers = grid.ArrPlayers;
		foreach (CoordinateObject current2 in arrPlayers)
		{
			if (current2.posY == gridY && current2.posX == gridX)
			{
				return false;
			}
		}
		return true;
	}

	public static void GetNextGridPos(Grid grid, eDIRECTION direction, ref int gridX, ref int gridY)
	{
		int num = gridX;
		int num2 = gridY;
		int num3 = 0;
		int num4 = 0;
		switch (direction)
		{
			case eDIRECTION.eDIRECTION_LEFT:
				num3--;
				break;
			case eDIRECTION.eDIRECTION_RIGHT:
				num3++;
				break;
			case eDIRECTION.eDIRECTION_UP:
				num4++;
				break;
			case eDIRECTION.eDIRECTION_DOWN:
				num4--;
				break;
			
		}
		gridX = num + num3;
		gridY = num2 + num4;
	}

	/// <summary>
	/// Checks whether a piece can leave this cell in the given direction. A closed wall on that
	/// side blocks it. A teleport here facing the same way sends the piece to its target instead of
	/// the neighbour. On success, gridX and gridY are updated. On failure they are left as they
	/// were and bTeleport is false.
	/// </summary>
	public static bool IsNextGridAvailable(Grid grid, eDIRECTION direction, ref int gridX, ref int gridY, ref bool bTeleport)
	{
		int num = gridX;
		int num2 = gridY;
		BlockWallObject wall = grid.GetWall(num, num2, direction);
		if (wall != null && wall.EState == eSTATE.eSTATE_ACTIVE)
		{
			return false;
		}
		int num3 = num;
		int num4 = num2;
		GetNextGridPos(grid, direction, ref num3, ref num4);
		bTeleport = false;
		foreach (TeleportObject current in grid.ArrTeleports)
		{
			if (current.posX == num && current.posY == num2)
			{
				if (direction == eDIRECTION.eDIRECTION_LEFT && current.EDirection == eDIRECTION.eDIRECTION_LEFT)
				{
					bTeleport = true;
				}
				if (direction == eDIRECTION.eDIRECTION_RIGHT && current.EDirection == eDIRECTION.eDIRECTION_RIGHT)
				{
					bTeleport = true;
				}
				if (direction == eDIRECTION.eDIRECTION_UP && current.EDirection == eDIRECTION.eDIRECTION_UP)
				{
					bTeleport = true;
				}
				if (direction == eDIRECTION.eDIRECTION_DOWN && current.EDirection == eDIRECTION.eDIRECTION_DOWN)
				{
					bTeleport = true;
				}
				if (bTeleport)
				{
					num3 = current.TargetX;
					num4 = current.TargetY;
					break;
				}
			}
		}
		// Bounds are checked after teleport redirection, so a teleport target outside the grid
		// blocks the move.
		if (num3 < 0 || num4 < 0 || num3 >= grid.XTiles || num4 >= grid.ZTiles)
		{
			bTeleport = false;
			return false;
		}
		bool result = IsGridAvailable(grid, num3, num4);
		if (result)
		{
			gridX = num3;
			gridY = num4;
		}
		else
		{
			bTeleport = false;
		}
		return result;
	}

	/// <summary>
	/// Moves the player one step in its direction. On a teleport, VTeleportDestination holds the
	/// world point of the target cell, while VDestination advances only to the adjacent cell. The
	/// grid position is always set to the final cell.
	/// </summary>
	public static bool GetDestinationPosition(PlayerController controller, Grid grid)
	{
		Vector3 vDestination = controller.VDestination;
		bool bTeleport = false;
		int num = controller.playerObject.posX;
		int num2 = controller.playerObject.posY;

		if (IsNextGridAvailable(grid, controller.Direction, ref num, ref num2, ref bTeleport))
		{
			// Grid y maps to world z.
			vDestination.x += (float)(num - controller.playerObject.posX) * grid.distanceBetweenTiles;
			vDestination.z += (float)(num2 - controller.playerObject.posY) * grid.distanceBetweenTiles;
			controller.BTeleporting = bTeleport;
			if (bTeleport)
			{
				controller.VTeleportDestination = vDestination;
				vDestination = controller.VDestination;

				int i = controller.playerObject.posX;
				int j = controller.playerObject.posY;
				GetNextGridPos(grid, controller.Direction, ref i, ref j);

				vDestination.x += (float)(i - controller.playerObject.posX) * grid.distanceBetweenTiles;
				vDestination.z += (float)(j - controller.playerObject.posY) * grid.distanceBetweenTiles;
				controller.VDestination = vDestination;
			}
			else
			{
				controller.VDestination = vDestination;
			}
			controller.playerObject.posX = num;
			controller.playerObject.posY = num2;
			return true;
		}
		return false;
	}
}
