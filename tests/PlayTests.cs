/*
 * Tests the rules of play and their results: win and lose, teleports, switched walls and replays.
 * They check the saved progress, total stars and score, analytics events, popups and played sound
 * clips. Each test plays levels through the GameTest session on a fresh PlayerPrefs file, so only
 * the progress made within the test exists.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using StandIn;
using TypeDefine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : GameTest
{
    [Fact]
    public void AWinSavesProgressStarsAndTotalsAndRollsTheScore()
    {
        StartLevel("Tutorial1");
        // RU wins Tutorial1 in two moves, which earns three stars. Because this is the only
        // progress in the fresh prefs file, the total score equals this level's score.
        Swipes("RU");

        Assert.True(Board.BWin);
        ProgressData progress = CompletionLogic.GetPlayerProgress("3x3-Bg-*Bc");
        Assert.Equal(2, progress.moves);
        Assert.Equal(3, progress.stars);
        // Progress must already be written to the PlayerPrefs file right after the win.
        Assert.Contains("3x3-Bg-*Bc", File.ReadAllText(PrefsFile));
        Assert.Equal(3, GameManager.Instance.Wmanager.ITotalStarAmount);
        Assert.Equal(progress.score, CompletionLogic.GetTotalScore().Get());
        Assert.Contains("W1_M1:Moves_2:exit_win", GameAnalytics.SentEvents);
        Assert.Contains("W1_M1:Stars_3", GameAnalytics.SentEvents);
        // The win popup is checked only after three seconds of frames, by which time it must be
        // showing the rolled score and the three-star animation.
        Game.Frames(3);
        Assert.Equal(ePOPUPSTATE.ePOPUPSTATE_SHOW, Find<PopupLogic>("GamePopup").EState);
        Assert.Equal(progress.score.ToString(), Find<Text>("ScoreAmount").text);
        Assert.Equal(progress.score.ToString(), Find<Text>("TotalScoreAmount").text);
        Assert.Equal("Star3Completed", Find<UnityEngine.Animator>("StarContainer").CurrentState);
    }

    /// <summary>
    /// Each swipe sequence leaves a piece in a target of another colour. The level is lost with no
    /// progress, a zero total score, and the lose clip played without the win clip.
    /// </summary>
    [Theory]
    [InlineData("Crossing", "L", "5x5-Xbgs-Bw-Yj-*Bc-*Yu-Tdwc")]
    [InlineData("Tutorial2", "URU", "4x4-Ba-Rm-*Bd-*Rp")]
    public void APieceInATargetOfAnotherColourLosesAndSavesNothing(string level, string swipes, string id)
    {
        StartLevel(level);
        Swipes(swipes);
        Game.Frames(2);

        Assert.True(Board.BLose);
        Assert.False(Board.BWin);
        Assert.Null(CompletionLogic.GetPlayerProgress(id));
        Assert.Equal(0, CompletionLogic.GetTotalScore().Get());
        Assert.True(Find<UnityEngine.Transform>("StageFailed").gameObject.activeSelf);
        Assert.Contains("lose", Engine.PlayedClips);
        Assert.DoesNotContain("win", Engine.PlayedClips);
    }

    [Fact]
    public void ATeleportCarriesAPieceToItsPartner()
    {
        StartLevel("Tutorial4");
        Grid grid = Board;
        CoordinateObject piece = grid.ArrPlayers[0];
        List<string> cells = new List<string>();

        // Moves the board directly, then steps frames and records each cell the piece passes, up
        // to 300 frames. The piece runs from 1,1 to 3,1, reappears at 0,3 on the partner teleport
        // and runs on to 3,3, where the level is won.
        grid.Move(eDIRECTION.eDIRECTION_RIGHT);
        for (int i = 0; i < 300 && !grid.BWin; i++)
        {
            string cell = piece.posX + "," + piece.posY;
            if (cells.LastOrDefault() != cell)
                cells.Add(cell);
            Engine.Step();
        }

        Assert.Equal(new[] { "1,1", "2,1", "3,1", "0,3", "1,3", "2,3", "3,3" }, cells);
        Assert.True(grid.BWin);
        Assert.Contains("teleport_in", Engine.PlayedClips);
    }

    [Fact]
    public void AButtonSwitchesItsWallAndAClosedWallStopsAPiece()
    {
        StartLevel("Switch");
        // This is the wall on the upper side of cell 5,1, inactive at the start. Moving to 5,0
        // makes it active, and active means closed: the next up swipe stops the piece at 5,1.
        BlockWallObject wall = Board.GetWall(5, 1, eDIRECTION.eDIRECTION_UP);
        Assert.Equal(eSTATE.eSTATE_INACTIVE, wall.EState);

        Swipes("R");
        Assert.Equal("5,0", Cells());
        Assert.Equal(eSTATE.eSTATE_ACTIVE, wall.EState);

        Swipes("U");
        Assert.Equal("5,1", Cells());
        // The move that ends at 5,1 switches the wall back to inactive, so the last up swipe
        // passes through and wins.
        Assert.Equal(eSTATE.eSTATE_INACTIVE, wall.EState);

        Swipes("U");
        Assert.True(Board.BWin);
    }

    [Fact]
    public void AWorseReplayKeepsTheBestResult()
    {
        StartLevel("Tutorial1");
        Swipes("RU");
        ProgressData best = CompletionLogic.GetPlayerProgress("3x3-Bg-*Bc");

        // Replays the same level, since the level index is unchanged, and wins it in six moves.
        // The saved score, the two moves and the total all keep the earlier best, while analytics
        // still reports the six-move win.
        GameManager.Instance.OpenGameScene(false);
        Game.Settle();
        Swipes("UDUDRU");

        Assert.True(Board.BWin);
        ProgressData kept = CompletionLogic.GetPlayerProgress("3x3-Bg-*Bc");
        Assert.Equal(best.score, kept.score);
        Assert.Equal(2, kept.moves);
        Assert.Equal(best.score, CompletionLogic.GetTotalScore().Get());
        Assert.Contains("W1_M1:Moves_6:exit_win", GameAnalytics.SentEvents);
    }
}
