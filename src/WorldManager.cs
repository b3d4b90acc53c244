using System.Collections.Generic;

/// <summary>
/// <c> Holds the worlds and their maps as loaded, and the stars collected so far </c>
/// </summary>
public class WorldManager {

	private List<WorldObject> arrWorlds;	// <c> the worlds, in ascending WorldID </c>
	private int iTotalStarAmount;			// <c> stars collected over all levels </c>

	public WorldManager() {
		this.arrWorlds = new List<WorldObject>();
		this.iTotalStarAmount = CompletionLogic.UpdateTotalStars().Get();
	}

	//---------- Accessors/Modifiers ------------
	public List<WorldObject> ArrWorlds
	{
		get { return this.arrWorlds; }
	}

	public int ITotalStarAmount
	{
		get { return this.iTotalStarAmount; }
	}

	public bool WorldChangePending { get; set; }

	public bool PrevWorldChangePending { get; set; }
	//-------------------------------------------

	public void UpdateTotalStarAmount(int iStars) {
		this.iTotalStarAmount = iStars;
	}

	/// <summary>
	/// Each level goes to the world of its WorldID, in the order given. A map needs two stars more
	/// than the one before it, and a world needs what its first map needs.
	/// </summary>
	public void AddMaps(GameDBDef[] arrMaps) {
		int iGlobalMapNumber = 0;
		foreach (GameDBDef def in arrMaps) {
			iGlobalMapNumber++;
			WorldObject wo = GetWorld(def.WorldID);
			if (wo == null) {
				wo = new WorldObject();
				wo.WorldID = def.WorldID;
				int iIndex = arrWorlds.FindIndex(w => w.WorldID > def.WorldID);
				arrWorlds.Insert(iIndex < 0 ? arrWorlds.Count : iIndex, wo);
			}

			MapObject mo = new MapObject();
			mo.MapID = def.Id;
			mo.LocalMapNumber = wo.ArrMaps.Count + 1;
			mo.GlobalMapNumber = iGlobalMapNumber;
			mo.X = (mo.LocalMapNumber - 1) % GameManager.WorldMapSizeX;
			mo.Y = GameManager.WorldMapSizeY - 1 - (mo.LocalMapNumber - 1) / GameManager.WorldMapSizeX;
			mo.StarAmountToUnlock = 2 * (mo.GlobalMapNumber - 1);
			if (wo.ArrMaps.Count == 0) {
				wo.StarLimitAmount = mo.StarAmountToUnlock;
			}
			wo.ArrMaps.Add(mo);
		}
	}

	public WorldObject GetWorld(int worldID) {
		return arrWorlds.Find(w => w.WorldID == worldID);
	}

	public int GetWorldIndex(int worldID) {
		return arrWorlds.FindIndex(w => w.WorldID == worldID);
	}

	/// <summary>
	/// Returns null when no world holds the map.
	/// </summary>
	public MapObject GetMap(string mapID) {
		foreach (WorldObject wo in arrWorlds) {
			MapObject mo = wo.ArrMaps.Find(m => m.MapID == mapID);
			if (mo != null) {
				return mo;
			}
		}
		return null;
	}

	public int GetWorldMapIndex(int worldID, string mapID) {
		WorldObject wo = GetWorld(worldID);
		return wo == null ? -1 : wo.ArrMaps.FindIndex(m => m.MapID == mapID);
	}

	public int GetWorldMapAmount(int worldID) {
		WorldObject wo = GetWorld(worldID);
		return wo == null ? 0 : wo.ArrMaps.Count;
	}

	public string GetMapID(int worldID, int index) {
		WorldObject wo = GetWorld(worldID);
		if (wo == null || index < 0 || index >= wo.ArrMaps.Count) {
			return string.Empty;
		}
		return wo.ArrMaps[index].MapID;
	}
}
