using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game from the SplashScreen scene, as the example does, in an
/// emptied stand-in world with its own PlayerPrefs file; no script may throw.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
    Session session;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
        Engine.LogToConsole = false;
        Restart();
    }

    /// <summary>A new program on the same PlayerPrefs file: the game's own statics start empty too.</summary>
    protected void Restart()
    {
        session = null;
        LogicDB.LevelsNew.Clear();
        GridLogic.IIndex = 0;
    }

    /// <summary>The running game, started on first use; prefs written before that are read at start-up.</summary>
    protected Session Game
    {
        get { return session ?? (session = new Session(0.1f)); }
    }

    public void Dispose()
    {
        File.Delete(PrefsFile);
        Assert.Empty(Engine.Errors);
    }

    protected static T Find<T>(string name) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    protected static Grid Board
    {
        get { return Find<Grid>("Grid"); }
    }

    /// <summary>Opens a level as the preview's Play does: the level index, then the game scene.</summary>
    protected void StartLevel(string name)
    {
        Game.Run("click Play");
        GridLogic.IIndex = LogicDB.LevelsNew.FindIndex(l => l.Name == name);
        GameManager.Instance.OpenGameScene(false);
        Game.Settle();
    }

    protected void Swipes(string directions)
    {
        foreach (char d in directions)
            Game.Run("swipe " + char.ToLower(d));
    }

    protected string Cells()
    {
        return string.Join(" ", Board.ArrPlayers.Select(p => p.posX + "," + p.posY));
    }
}
