/*
 * Tests the main menu, the exit and back dialogs, level navigation, solve, reset and the tutorial
 * steps, each driving the game through the GameTest session. Most checks read named scene objects,
 * the engine's current scene, played clips, the quit flag and analytics events.
 */
using System.Linq;
using GameAnalyticsSDK;
using StandIn;
using TypeDefine;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class MenuAndControlTests : GameTest
{
    /// <summary>
    /// Reads the first Text found under the named PopupLogic, which holds the dialog's question or
    /// message.
    /// </summary>
    static string DialogText(string popup)
    {
        return Find<PopupLogic>(popup).GetComponentInChildren<Text>().text;
    }

    [Fact]
    public void TheMainMenuShowsItsLayoutMusicColoursAndBackground()
    {
        Game.Settle();

        Assert.True(Find<RectTransform>("NoFacebookLayout").gameObject.activeSelf);
        // The Facebook layout must be absent from the scene entirely, not merely inactive.
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "FacebookLayout");
        Assert.Contains("menu_music", Engine.PlayedClips);
        Color theme = GridLogic.GetThemeColor(GameManager.Instance.GameTheme);
        Assert.Equal(theme, Find<Button>("Play").GetComponent<Renderer>().material.color);
        Assert.Equal(theme, Find<Button>("Settings").GetComponent<Renderer>().material.color);
        // The background must have exactly one renderer for each tile that MeshCreator counts.
        Assert.Equal(MeshCreator.ITotalTiles, Find<MeshCreator>("Background").GetComponentsInChildren<Renderer>().Length);
    }

    [Fact]
    public void ExitAsksFirstAndYesQuits()
    {
        Game.Run("click Exit");
        Assert.Equal("Are you sure you want to exit the game?", DialogText("Dialog"));
        Game.Run("click No");
        Assert.Equal(ePOPUPSTATE.ePOPUPSTATE_HIDDEN, Find<PopupLogic>("Dialog").EState);
        Assert.False(Engine.QuitRequested);

        Game.Run("click Exit");
        // The Yes click that quits makes Run report false, and the engine's quit flag is set.
        Assert.False(Game.Run("click Yes"));
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void SolvePlaysTheStoredSolutionOfEveryLevelToAWin()
    {
        Game.Settle();
        foreach (string name in LogicDB.LevelsNew.Select(l => l.Name).ToList())
        {
            StartLevel(name);
            // Up to ten Solve clicks are allowed per level. A level that has not won after them
            // fails with its name.
            for (int i = 0; i < 10 && !Board.BWin; i++)
                Game.Run("click Solve");
            Assert.True(Board.BWin, name);
        }
    }

    [Fact]
    public void ResetRestartsWithoutSavingAndAnAdPlaysAfterManyResets()
    {
        StartLevel("Tutorial1");
        Swipes("U");
        Game.Run("click Reset");

        // Reset puts the piece back at 0,0 and the move counter at 0. It saves no progress, but it
        // does send a reset event that records the one move made.
        Assert.Equal("0,0", Cells());
        Assert.Equal("0", Find<Text>("MovesAmount").text);
        Assert.Null(CompletionLogic.GetPlayerProgress("3x3-Bg-*Bc"));
        Assert.Contains("W1_M1:Moves_1:exit_reset", GameAnalytics.SentEvents);

        Advertisement.SetReadyForTest(true);
        Game.Frames(3.5f);
        // Counting the first reset above, these make four resets in all, which must not show the
        // ad. The fifth reset shows it, and the ad is then no longer ready.
        for (int i = 0; i < 3; i++)
            Game.Run("click Reset");
        Assert.DoesNotContain("ResetCountExceededAd", GameAnalytics.SentEvents);
        Game.Run("click Reset");
        Assert.Contains("ResetCountExceededAd", GameAnalytics.SentEvents);
        Assert.False(Advertisement.IsReady());
    }

    [Fact]
    public void BackAsksUnlessTheLevelIsOver()
    {
        StartLevel("Tutorial1");
        Game.Run("click Back");
        Assert.Equal("Go back to world map?", DialogText("Dialog"));
        Game.Run("click No");
        Assert.Equal("TiltGame", Engine.CurrentScene);
        Game.Run("click Back");
        Game.Run("click Yes");
        Assert.Equal("WorldMap", Engine.CurrentScene);

        StartLevel("Tutorial1");
        // RU wins Tutorial1, and with the level over, Back goes straight to the world map without
        // asking.
        Swipes("RU");
        Game.Run("click Back");
        Assert.Equal("WorldMap", Engine.CurrentScene);
        Game.Run("click MainMenu");
        Assert.NotNull(Object.FindObjectOfType<MainMenu>());
    }

    [Fact]
    public void NextAndPreviousLevelWrapWithinTheWorld()
    {
        StartLevel("Tutorial1");
        // From the first level, Previous wraps to the world's last level and Next wraps back to
        // the first. One more Next reaches the level that PlayTests opens as Tutorial2.
        Game.Run("click PreviousLevel");
        Assert.Equal("4x4-Xbf-Bp-*Ba-W!min", GameManager.Instance.CurrentMapDef.StringId);
        Game.Run("click NextLevel");
        Assert.Equal("3x3-Bg-*Bc", GameManager.Instance.CurrentMapDef.StringId);
        Game.Run("click NextLevel");
        Assert.Equal("4x4-Ba-Rm-*Bd-*Rp", GameManager.Instance.CurrentMapDef.StringId);
    }

    [Fact]
    public void TutorialOneAdvancesOnTheWantedSwipesAndFinishesAtTheWin()
    {
        StartLevel("Tutorial1");
        TutorialLogic tutorial = Object.FindObjectOfType<TutorialLogic>();
        Text text = tutorial.TutorialTitleText;
        Assert.Equal("Swipe right", text.text);
        Swipes("R");
        Assert.Equal("Swipe up", text.text);
        Swipes("U");
        Assert.True(Board.BWin);
        Assert.False(tutorial.TutorialData.activeSelf);
        Assert.True(tutorial.TitleData.activeSelf);
    }

    [Fact]
    public void AWrongSwipeStepsTheTutorialBack()
    {
        StartLevel("Tutorial1");
        TutorialLogic tutorial = Object.FindObjectOfType<TutorialLogic>();
        // The tutorial starts at action index 2. A wrong swipe up drops it to 1 within a single
        // engine step, and settling then brings the title back to "Swipe right".
        Assert.Equal(2, tutorial.ActionIndex);
        Board.Move(eDIRECTION.eDIRECTION_UP);
        Engine.Step();
        Assert.Equal(1, tutorial.ActionIndex);
        Game.Settle();
        Assert.Equal("Swipe right", tutorial.TutorialTitleText.text);
        Swipes("R");
        Assert.True(Board.BWin);
    }

    [Fact]
    public void EachTutorialLevelStartsItsOwnSteps()
    {
        string[] texts = { "Each player to the matching goal!", "Keep the enemy away from the goal!", "Go through the teleport!", "Button controls the wall!" };
        // Tutorial2 to Tutorial5 each set ActiveTutorial to their own number and show their own
        // title, in this order.
        for (int i = 0; i < texts.Length; i++)
        {
            StartLevel("Tutorial" + (i + 2));
            TutorialLogic tutorial = Object.FindObjectOfType<TutorialLogic>();
            Assert.Equal(i + 2, tutorial.ActiveTutorial);
            Assert.Equal(texts[i], tutorial.TutorialTitleText.text);
        }
    }
}
