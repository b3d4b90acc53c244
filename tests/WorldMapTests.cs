/*
 * Drives the world map: level buttons and their lock labels, moving between worlds by button and
 * by swipe, and the world-unlock and all-levels-done popups. It also covers the level preview with
 * its swipes and score tab, and the shop opened over the preview. SaveProgress writes saved
 * results into PrefsFile before start, so each test begins with a chosen number of finished
 * levels. ids gives the map ids in the order those results and the lookups by position use.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using TypeDefine;

public class WorldMapTests : GameTest
{
    /// <summary>
    /// Listed in world order; ids[7] is the only map of world 3.
    /// </summary>
    static readonly string[] ids =
    {
        "3x3-Bg-*Bc", "4x4-Ba-Rm-*Bd-*Rp", "4x4-Xc-Bm-Ra-*Bd", "4x4-Trla-Bi-*Bd", "4x4-Xbf-Bp-*Ba-W!min",
        "6x6-R4-*Rf-W+93n", "5x5-Xbgs-Bw-Yj-*Bc-*Yu-Tdwc", "4x4-Xfk-Gm-Yd-*Gc-*Yn"
    };

    /// <summary>Saved results, as CompletionLogic stores them: the first levels with these stars.</summary>
    void SaveProgress(params int[] stars)
    {
        // Scores are 1000 × (level number), so five finished levels total 1000 + 2000 + … + 5000 =
        // 15000; every field is written as a string.
        string progress = "[" + string.Join(",", stars.Select((s, i) =>
            "{\"MapID\":\"" + ids[i] + "\",\"Stars\":\"" + s + "\",\"Time\":\"1000\",\"Moves\":\"3\",\"Score\":\"" + (1000 * (i + 1)) + "\"}")) + "]";
        // The array is stored as a string under Progress, so it ends up as JSON text nested inside
        // the prefs JSON.
        File.WriteAllText(PrefsFile, System.Text.Json.JsonSerializer.Serialize(new { Progress = progress }));
    }

    static PopupLogic Preview
    {
        get { return Find<PopupLogic>("Popup"); }
    }

    /// <summary>
    /// level counts from 1 and picks that Button under the named world container, then its child
    /// Text with the given name.
    /// </summary>
    static Text InButton(int level, string name, string world = "World1")
    {
        Transform container = Find<RectTransform>(world);
        return container.GetComponentsInChildren<Button>()[level - 1].GetComponentsInChildren<Text>().First(t => t.name == name);
    }

    [Fact]
    public void WithNoProgressOnlyTheFirstLevelIsOpenAndWorldTwoIsLocked()
    {
        Game.Run("click Play");

        Assert.Equal("1", InButton(1, "Text").text);
        Assert.False(InButton(1, "LockedAmount").enabled);
        // Levels 2 to 5 show unlock costs of 2, 4, 6 and 8 stars, while level 1 shows none.
        Assert.Equal(new[] { "2", "4", "6", "8" }, Enumerable.Range(2, 4).Select(i => InButton(i, "LockedAmount")).Where(t => t.enabled).Select(t => t.text));
        // World 2 needs 10 stars and none are held yet.
        Assert.Equal("10", Find<Text>("StarUnlockAmount").text);
        Assert.Equal("0", Find<Text>("StarAmount").text);

        Game.Run("click World1/2");
        // Clicking a locked level opens the preview only in its small state.
        Assert.Equal(ePOPUPSTATE.ePOPUPSTATE_SHOWLITTLE, Preview.EState);

        Game.Run("click NextWorld");
        Assert.Equal(2, GameManager.Instance.CurrentWorldID);
        Assert.True(Find<RectTransform>("WorldLock").gameObject.activeSelf);
        // In locked world 2, NextWorld cannot be clicked again.
        Assert.False(Game.Click("NextWorld"));

        Game.Run("swipe l");
        Assert.Equal(2, GameManager.Instance.CurrentWorldID);
        // The world reached is saved as WorldProgress.
        Assert.Equal(2, PlayerPrefs.GetInt("WorldProgress"));
        Game.Run("swipe r");
        Assert.Equal(1, GameManager.Instance.CurrentWorldID);
    }

    [Fact]
    public void EnoughStarsUnlockTheNextWorldAndItsPopupShowsOnce()
    {
        // Five levels at 2 stars make 10, which meets world 2's limit of 10.
        SaveProgress(2, 2, 2, 2, 2);
        Game.Run("click Play");

        Assert.NotNull(Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "WorldUnlockPopup(Clone)"));
        Assert.Equal("1", InButton(1, "Text", "World2").text);
        Assert.Equal("10", Find<Text>("StarAmount").text);
        Assert.Equal("15000", Find<Text>("TotalScoreAmount").text);

        Game.Run("swipe l");
        Assert.Equal(2, GameManager.Instance.CurrentWorldID);
        Assert.Equal(GridLogic.GetThemeColor(TypeDefine.eWORLDTHEME.eWORLDTHEME_THEME2), Find<Image>("ThemeBackground").color);
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "WorldLock");

        Game.Run("click MainMenu");
        Game.Run("click Play");
        Assert.Equal(2, GameManager.Instance.CurrentWorldID);
        // Returning to the map stays on world 2 and does not show the unlock popup a second time.
        Assert.Null(Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "WorldUnlockPopup(Clone)"));
    }

    [Fact]
    public void BackFromALevelOfALockedWorldStillFinishesTheMap()
    {
        SaveProgress(2, 2, 2, 2, 2);
        Game.Settle();
        // ids[7] belongs to world 3, which is still locked with 10 of the 14 stars it needs.
        GridLogic.IIndex = LogicDB.GetMapArrayIndex(ids[7]);
        GameManager.Instance.OpenGameScene(false);
        Game.Settle();
        Game.Run("click Back");
        Game.Run("click Yes");

        Assert.Equal("WorldMap", StandIn.Engine.CurrentScene);
        // Leaving that level with Back and Yes still returns to the world map and shows the
        // world-2 unlock popup.
        Assert.NotNull(Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "WorldUnlockPopup(Clone)"));
    }

    [Fact]
    public void CongratulationsShowOnceWhenEveryLevelIsDone()
    {
        // All eight levels at 3 stars means every level is done.
        SaveProgress(3, 3, 3, 3, 3, 3, 3, 3);
        Game.Run("click Play");
        Assert.Equal("Congratulations!\nYou have completed all levels", Find<PopupLogic>("ErrorPopup").GetComponentInChildren<Text>().text);

        Game.Run("click OK");
        Game.Run("click MainMenu");
        Game.Run("click Play");
        // After OK, a later visit must leave the message hidden.
        Assert.Equal(ePOPUPSTATE.ePOPUPSTATE_HIDDEN, Find<PopupLogic>("ErrorPopup").EState);
    }

    [Fact]
    public void ThePreviewOpensAnUnlockedLevelAndItsSwipesSkipLockedOnes()
    {
        // Two levels at 2 stars give 4 stars, enough for level 3 (cost 4) but not for levels 4 or
        // 5 (costs 6 and 8).
        SaveProgress(2, 2);
        Game.Run("click Play");
        Game.Run("click World1/3");
        Assert.Equal(ePOPUPSTATE.ePOPUPSTATE_SHOW, Preview.EState);
        Assert.Equal("3", Find<Text>("Levelnumber").text);
        Assert.Equal(2, Find<Grid>("PreviewGrid(Clone)").ArrPlayers.Count);

        // From level 3 the left swipe lands on level 1, passing over the locked levels 4 and 5.
        Game.Run("swipe l");
        Assert.Equal("1", Find<Text>("Levelnumber").text);
        Assert.Equal(LogicDB.GetMapArrayIndex(ids[0]), GridLogic.IIndex);
        // Level 1 was saved with 2 stars, so only the first two stars use the completed sprite.
        Assert.Equal(new[] { true, true, false }, new[] { "Star1", "Star2", "Star3" }.Select(s => Find<Image>(s).sprite == Preview.completedStarSprite));

        Game.Run("swipe r");
        Assert.Equal("3", Find<Text>("Levelnumber").text);

        // A further right swipe reaches level 2, whose score is 2000, and the total is 1000 + 2000
        // = 3000.
        Game.Run("swipe r");
        Game.Run("click Scores");
        Assert.Equal("2000", Find<Text>("LevelScoreAmount").text);
        Assert.Equal("3000", Find<Text>("TotalScoreAmount").text);

        Game.Run("click MapView");
        Game.Run("click ClosePreview");
        Assert.Equal(ePOPUPSTATE.ePOPUPSTATE_SHOWLITTLE, Preview.EState);
        // Closing the preview must also destroy its preview grid.
        Assert.Empty(Object.FindObjectsOfType<Grid>());
    }

    [Fact]
    public void TheShopClosesAnOpenPreviewAndClosingItLeavesThePreviewLittle()
    {
        Game.Run("click Play");
        Game.Run("click World1/1");
        Assert.Equal(ePOPUPSTATE.ePOPUPSTATE_SHOW, Preview.EState);

        Game.Run("click Shop");
        // Opening the shop shrinks an open preview to its small state rather than hiding it.
        Assert.Equal(ePOPUPSTATE.ePOPUPSTATE_SHOWLITTLE, Preview.EState);
        Assert.Equal(ePOPUPSTATE.ePOPUPSTATE_SHOW, Find<PopupLogic>("ShopPopup").EState);

        Game.Run("click CloseShop");
        Assert.Equal(ePOPUPSTATE.ePOPUPSTATE_HIDDEN, Find<PopupLogic>("ShopPopup").EState);
        Assert.Equal("PopupAnimationShowLittle", Preview.GetComponent<Animator>().CurrentState);
    }
}
