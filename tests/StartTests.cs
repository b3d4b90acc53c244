/*
 * Checks how levels are loaded. One test feeds ids to LogicDB.UpdateLevels and reads back a parsed
 * level with its board size, items, ids and wall links. Another builds worlds and maps from
 * Resources/maps.json at start-up, and the last shows that a saved MusicOn preference mutes the
 * music.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void GetLevelTurnsEveryKindOfPartIntoItems()
    {
        LogicDB.UpdateLevels(new[]
        {
            new GameDBDef { Name = "Parts", Id = "6x5-Xab-Rc-Gde-*Rf-*g-Trlm-W+hjn-W!hks" },
            new GameDBDef { Name = "NoDash", Id = "5x5Rc" }
        }, new byte[0]);
        LevelDef level = LogicDB.GetLevel(LogicDB.GetMapArrayIndex("6x5-Xab-Rc-Gde-*Rf-*g-Trlm-W+hjn-W!hks"));

        // The leading "6x5" becomes the board size; per the expected items below, letters number
        // the cells row by row from the top-left, so a is 0,4, f is 5,4 and g is 0,3.
        Assert.Equal(new Vector3(6, 5), level.BoardDimensions);
        string Describe(GameBoardItem i) => i.Type + " " + i.Colour + " " + i.Position.x + "," + i.Position.y;
        // Teleports sit just outside the board at x 6 and −1, and laser walls sit on half-cell y
        // values.
        Assert.Equal(new[]
        {
            "Blocker None 0,4", "Blocker None 1,4", "Slider Red 2,4", "Slider Green 3,4", "Slider Green 4,4",
            "Target Red 5,4", "Target None 0,3",
            "Teleport Blue 6,3", "Teleport Blue -1,2",
            "LaserWall None 3,3.5", "Button None 1,3", "LaserWall None 4,2.5"
        }, level.Items.Select(Describe));
        // Item ids run 0 to 11 in creation order, and the button named by h in both wall parts
        // appears once.
        Assert.Equal(Enumerable.Range(0, 12), level.Items.Select(i => i.Id));
        Assert.Equal(GameBoardItem.TeleportDirectionEnum.Horizontal, level.Items[7].TeleportDirection);
        GameBoardItem button = level.Items[10];
        Assert.True(level.Items[9].IsOpened);
        Assert.False(level.Items[11].IsOpened);
        // The single button links the "+" wall, which starts opened, as a wall it opens, and the
        // "!" wall, which starts closed, as one it closes.
        Assert.Equal(new[] { level.Items[9] }, button.affectedItems.OpenedWalls);
        Assert.Equal(new[] { level.Items[11] }, button.affectedItems.ClosedWalls);

        // An id with no dash after the size parses to no level, and GetLevel returns null.
        Assert.Null(LogicDB.GetLevel(LogicDB.GetMapArrayIndex("5x5Rc")));
    }

    [Fact]
    public void StartUpLoadsEveryLevelOnceIntoItsWorldAndOpensTheMenu()
    {
        string[] ids = SimpleJSON.JSONNode.Parse(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "maps.json")))
            .AsArray.Select(n => (string)n["Id"]).ToArray();
        Game.Settle();

        Assert.NotNull(UnityEngine.Object.FindObjectOfType<MainMenu>());
        Assert.Equal(ids, LogicDB.LevelsNew.Select(l => l.Id));
        WorldManager worlds = GameManager.Instance.Wmanager;
        Assert.Equal(new[] { 1, 2, 3 }, worlds.ArrWorlds.Select(w => w.WorldID));
        MapObject[] maps = worlds.ArrWorlds.SelectMany(w => w.ArrMaps).ToArray();
        Assert.Equal(ids, maps.Select(m => m.MapID));
        // Unlock costs rise by 2 per map across all worlds: 0, 2, 4 and so on up to 14 for the
        // eighth map.
        Assert.Equal(maps.Select((m, i) => 2 * i), maps.Select(m => m.StarAmountToUnlock));
        Assert.Equal(new[] { 0, 10, 14 }, worlds.ArrWorlds.Select(w => w.StarLimitAmount));
        // Local numbering restarts in each world: five maps in world 1, two in world 2 and one in
        // world 3.
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 1, 2, 1 }, maps.Select(m => m.LocalMapNumber));
        Assert.Equal(new[] { "0,5", "1,5" }, worlds.ArrWorlds[1].ArrMaps.Select(m => m.X + "," + m.Y));
        Assert.True(AudioManager.Instance.IsPlaying());
    }

    [Fact]
    public void MusicOnOneStartsTheMusicMuted()
    {
        // A stored MusicOn of 1 must give BMusicMuted true and leave sound unmuted.
        File.WriteAllText(PrefsFile, "{\"MusicOn\":1}");
        Game.Settle();

        Assert.True(AudioManager.Instance.BMusicMuted);
        Assert.False(AudioManager.Instance.BSoundMuted);
        Assert.False(AudioManager.Instance.IsPlaying());
    }
}
