/*
 * Tests hints, ads and the ad-hint promo popup by driving the running game through the GameTest
 * session with clicks, swipes and elapsed frames. They check the shop's hint stock and used count,
 * the board's win and hint state, popup texts and the analytics events sent. Each test starts from
 * a fresh PlayerPrefs file, so the stock begins at ten hints.
 */
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using StandIn;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class HintTests : GameTest
{
    /// <summary>
    /// Maps the hint arrow animator's current state name to the letter that a swipe command takes,
    /// so the test can swipe the way the shown arrow points.
    /// </summary>
    static readonly Dictionary<string, string> arrows = new Dictionary<string, string>
    {
        { "ArrowAnimUp", "u" }, { "ArrowAnimDown", "d" }, { "ArrowAnimLeft", "l" }, { "ArrowAnimRight", "r" }
    };

    ShopManager Shop
    {
        get { return GameManager.Instance.GetShopManager(); }
    }

    /// <summary>
    /// Solves every level only by following hints. Each level adds five hints so the stock never
    /// runs out across levels, and at most ten hints are spent per level, so a level the hints
    /// cannot finish fails its assertion instead of looping forever.
    /// </summary>
    [Fact]
    public void FollowingTheHintsFromTheStartWinsEveryLevel()
    {
        Game.Settle();
        Assert.Equal(10, Shop.getHintCount());
        foreach (string name in LogicDB.LevelsNew.Select(l => l.Name).ToList())
        {
            StartLevel(name);
            Shop.onGiveHint(5);
            int used = 0;
            while (!Board.BWin && used < 10)
            {
                int before = Shop.getHintCount();
                Game.Run("click Hint");
                Assert.Equal(before - 1, Shop.getHintCount());
                // Each click must take exactly one hint from the stock. The used count must match
                // the clicks made in this level alone, so it starts again from zero with every
                // level.
                Assert.Equal(++used, Shop.GetUsedHints());
                Game.Run("swipe " + arrows[Find<Animator>("HintArrow").CurrentState]);
            }
            Assert.True(Board.BWin, name);
            Assert.Contains(GameAnalytics.SentEvents, e => e.EndsWith(":UsedHint_" + used));
        }
    }

    [Fact]
    public void APositionWithNoRecordShowsTheStuckDialogAndSpendsNothing()
    {
        StartLevel("Tutorial1");
        Swipes("U");
        // After one swipe up from the start of Tutorial1 there is no hint for the position. The
        // stuck dialog appears, the stock stays at 10 and no hint turns on.
        Game.Run("click Hint");

        Assert.Equal(10, Shop.getHintCount());
        Assert.False(Board.IsHintActivated());
        Assert.Equal(TypeDefine.ePOPUPSTATE.ePOPUPSTATE_SHOW, Find<PopupLogic>("ErrorPopup").EState);
        Assert.Equal("You are stuck! Restart to continue.", Find<PopupLogic>("ErrorPopup").GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void WithNoHintsLeftNothingIsSpentAndTheZeroBadgeShows()
    {
        StartLevel("Tutorial1");
        // Asking to use 25 hints when only 10 are held leaves 0, not -15, as the next assertion
        // checks.
        Shop.onUseHint(25);
        Assert.Equal(0, Shop.getHintCount());

        Game.Run("click Hint");
        Assert.Equal(0, Shop.getHintCount());
        Assert.False(Board.IsHintActivated());
        Assert.True(Find<Image>("HintZero").gameObject.activeSelf);
    }

    [Fact]
    public void AnAdGivesAHintOnlyWhenOneIsReady()
    {
        StartLevel("Tutorial1");
        Game.Run("click Shop");
        Assert.True(GameManager.Instance.GamePaused);
        Assert.Equal("There are no ads available at the moment", Find<Text>("AdInformation").text);
        // With no ad ready, clicking WatchAd must report false and change nothing.
        Assert.False(Game.Click("WatchAd"));
        Game.Run("click CloseShop");
        Assert.False(GameManager.Instance.GamePaused);

        Advertisement.SetReadyForTest(true);
        Game.Frames(3.5f);
        Game.Run("click Shop");
        Assert.Equal("Watch an ad and get a hint in return", Find<Text>("AdInformation").text);
        Game.Run("click WatchAd");
        Assert.Equal(11, Shop.getHintCount());

        // The ad is ready when the shop opens but is withdrawn before the click. Watching then
        // fails with the error popup and gives no hint, so the count stays at 11.
        Advertisement.SetReadyForTest(true);
        Game.Frames(3.5f);
        Game.Run("click Shop");
        Advertisement.SetReadyForTest(false);
        Game.Frames(3.5f);
        Game.Run("click WatchAd");
        Assert.Equal(11, Shop.getHintCount());
        Assert.Equal("No ads to show right now. Please try again later!", Find<PopupLogic>("ErrorPopup").GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void TheAdHintPopupOpensOnceAfterIdlingWithManyExtraMoves()
    {
        StartLevel("Tutorial1");
        // Ten up-down swipes leave the piece where it started. With these ten extra moves, five
        // idle seconds must not open the popup yet.
        Swipes("UDUDUDUDUD");
        Game.Frames(5);
        Assert.Null(Object.FindObjectOfType<PromoPopupController>());

        // The eleventh extra move followed by idling opens one instance of the AdHint prefab,
        // whose popup field refers to its own object.
        Swipes("U");
        Game.Frames(5);
        PromoPopupController popup = Object.FindObjectOfType<PromoPopupController>();
        Assert.Equal("AdHint(Clone)", popup.name);
        Assert.Same(popup.gameObject, popup.popup);

        Game.Run("click CloseAdHint");
        Assert.Null(Object.FindObjectOfType<PromoPopupController>());
        // After the popup is closed, more moves and idling in the same level do not open it again.
        Swipes("D");
        Game.Frames(5);
        Assert.Null(Object.FindObjectOfType<PromoPopupController>());
    }
}
