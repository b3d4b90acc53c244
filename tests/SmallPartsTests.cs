/*
 * Checks small helpers one at a time: Timer, gift rolls, CryptedInt, the GUILayoutx selection
 * list, GridController tilting, PrefabLoader, the camera and billboard followers, a blocker's hit
 * animation and editing a level comment. Most tests build the objects they need in a settled
 * scene. They then advance with Engine.Step one frame at a time, or with Game.Frames for a span,
 * before reading transforms or returned values.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SmallPartsTests : GameTest
{
    [Fact]
    public void TimerMeasuresFromTheFirstStartAndForgetsAfterEnd()
    {
        Game.Settle();
        Timer.Start("load");
        Game.Frames(0.5f);
        // A second Start for the same name half a second later must not restart the clock, so End
        // reports about 1000 ms from the first Start.
        Timer.Start("load");
        Game.Frames(0.5f);
        string text = Timer.End("load");
        Assert.StartsWith("TIMER : load ", text);
        // "TIMER : load " is 13 characters, so Substring(13) leaves the number with its "ms"
        // suffix; parsing uses the invariant culture so a decimal point reads the same on any
        // machine.
        Assert.InRange(float.Parse(text.Substring(13).Replace("ms", string.Empty), System.Globalization.CultureInfo.InvariantCulture), 999, 1001);
        Assert.Null(Timer.Get("load"));
        // After End the name is forgotten: Get returns null and a second End returns an empty
        // string.
        Assert.Equal(string.Empty, Timer.End("load"));
    }

    [Fact]
    public void GiftRollsSplitAsTheirRatesSay()
    {
        int[] prizes = new int[3];
        int energyThree = 0, itemTwo = 0;
        for (int i = 0; i < 3000; i++)
        {
            // GetPrizeItem must stay within 0 to 2, or this indexing throws.
            prizes[GiftLogic.GetPrizeItem()]++;
            energyThree += GiftLogic.GetEnergyAmount().Get() == 3 ? 1 : 0;
            itemTwo += GiftLogic.GetItemAmount().Get() == 2 ? 1 : 0;
        }
        // Over 3000 rolls the bands are 45–56 % for prize 0, 35–46 % for prize 1 and 5–13 % for
        // prize 2; for example 1350 / 3000 = 45 %.
        Assert.InRange(prizes[0], 1350, 1680);
        Assert.InRange(prizes[1], 1050, 1380);
        Assert.InRange(prizes[2], 150, 400);
        // Amounts of 3 energy and of 2 items must each come up in 75–87 % of rolls.
        Assert.InRange(energyThree, 2250, 2600);
        Assert.InRange(itemTwo, 2250, 2600);
    }

    [Fact]
    public void CryptedIntSavesLoadsAndClamps()
    {
        CryptedInt value = new CryptedInt(5);
        // Pins the exact saved form of 5, and Load must turn that same number back into 5.
        Assert.Equal(918278, value.Save());
        CryptedInt loaded = new CryptedInt();
        loaded.Load(918278);
        Assert.Equal(5, loaded.Get());
        Assert.Equal(12, (loaded + new CryptedInt(7)).Get());

        loaded.Clamp(6, 10);
        Assert.Equal(6, loaded.Get());
        // With crossed bounds (20 above 10) the result is 10, so the upper bound wins; the earlier
        // Clamp(6, 10) raised 5 to 6.
        loaded.Clamp(20, 10);
        Assert.Equal(10, loaded.Get());
    }

    [Fact]
    public void SelectionListSelectsOnAClickAndCallsBackOnADoubleClick()
    {
        string[] rows = { "a", "b", "c" };
        Event.current = new Event { type = EventType.MouseDown, mousePosition = new Vector2(5, 25), clickCount = 1 };
        // A single click at y 25 selects row 1, and the event must be marked Used so no other
        // control handles it.
        Assert.Equal(1, GUILayoutx.SelectionList(0, rows));
        Assert.Equal(EventType.Used, Event.current.type);

        List<int> called = new List<int>();
        Event.current = new Event { type = EventType.MouseDown, mousePosition = new Vector2(5, 45), clickCount = 2 };
        // A double click at y 45 hands row 2 to the callback while the returned selection stays
        // the 1 that was passed in.
        Assert.Equal(1, GUILayoutx.SelectionList(1, rows, i => called.Add(i)));
        Assert.Equal(new[] { 2 }, called);
    }

    [Fact]
    public void GridControllerTiltsWithTheKeysAndTheDeviceWithinItsLimits()
    {
        Game.Settle();
        GameObject board = new GameObject("Board");
        GridController tilt = board.AddComponent<GridController>();
        tilt.rotateAroundTransform = new GameObject("Pivot").transform;
        // One step before any input lets the new component run its first frame.
        Engine.Step();

        Engine.PressKey(KeyCode.A);
        Engine.Step();
        // One step with A held turns the board by 20 × 0.5 × FrameTime degrees about z, and one
        // step with D turns it back to 0.
        Assert.Equal(20 * 0.5f * Engine.FrameTime, board.transform.eulerAngles.z, 3);
        Engine.PressKey(KeyCode.D);
        Engine.Step();
        Assert.Equal(0, board.transform.eulerAngles.z, 3);

        foreach (float x in new[] { -1f, 1f, -1f })
        {
            Engine.SetAcceleration(new Vector3(x, 0, 0));
            // Device tilt left for 30 steps, right for 300, then left for 30; the final angle must
            // land between 150 and 151 degrees as read from eulerAngles.
            for (int i = 0; i < (x > 0 ? 300 : 30); i++)
                Engine.Step();
        }
        Assert.InRange(board.transform.eulerAngles.z, 150, 151);
    }

    [Fact]
    public void PrefabLoaderPlacesACopyOfEachPrefabUnderItself()
    {
        Game.Settle();
        GameObject prefab = Engine.Prefab(() => new GameObject("Decoration"));
        prefab.transform.position = new Vector3(1, 2, 3);
        GameObject loader = new GameObject("Loader");
        loader.transform.position = new Vector3(10, 0, 0);
        // The same prefab listed twice must yield two copies.
        loader.AddComponent<PrefabLoader>().arrPrefabs = new[] { prefab, prefab };
        Engine.Step();

        Transform[] copies = loader.transform.Cast<Transform>().ToArray();
        Assert.Equal(new[] { "Decoration(Clone)", "Decoration(Clone)" }, copies.Select(c => c.name));
        // A copy keeps the prefab's position as an offset from the loader: (10,0,0) + (1,2,3) =
        // (11,2,3).
        Assert.Equal(new Vector3(11, 2, 3), copies[0].position);
    }

    [Fact]
    public void TheCameraFollowsAndTheBillboardFacesIt()
    {
        StartLevel("Tutorial1");
        GameObject target = new GameObject("Target");
        target.transform.position = new Vector3(1, 1, 1);
        Camera.main.gameObject.AddComponent<CameraController>().myPlay = target.transform;
        GameObject label = new GameObject("Billboard");
        label.AddComponent<BillboardController>().playerObject = target;
        Engine.Step();
        Engine.Step();

        // With the target at (1,1,1), the camera ends 5 units further along z and the billboard
        // 0.3, while the billboard's forward points along +z.
        Assert.Equal(new Vector3(1, 1, 6), Camera.main.transform.position);
        Assert.Equal(new Vector3(1, 1, 1.3f), label.transform.position);
        Assert.Equal(new Vector3(0, 0, -1), label.transform.rotation * Vector3.forward * -1);
    }

    [Fact]
    public void ABlockerHitIsAnimatedAndThenPutBack()
    {
        StartLevel("Tutorial3");
        CoordinateObject blocker = Board.ArrBlocks[0];
        // Turning the blocker 90° about y lets the check below see whether the hit puts its
        // rotation back.
        blocker.gameObject.transform.eulerAngles = new Vector3(0, 90, 0);
        Swipes("R");
        Game.Frames(1);

        Assert.Equal("Block_default_collide_left", blocker.gameObject.GetComponent<Animator>().CurrentState);
        // After the hit, the blocker's forward must no longer point along x, so the turn given
        // above has been undone.
        Assert.InRange((blocker.gameObject.transform.rotation * Vector3.forward).x, -0.1f, 0.1f);
    }

    [Fact]
    public void ALevelCommentCanBeEdited()
    {
        StartLevel("Tutorial2");
        Board.OnCommentChanged("two colours");
        // Tutorial2 is the level with map id "4x4-Ba-Rm-*Bd-*Rp", and the new comment is stored on
        // its entry in LevelsNew.
        Assert.Equal("two colours", LogicDB.LevelsNew[LogicDB.GetMapArrayIndex("4x4-Ba-Rm-*Bd-*Rp")].Comment);
    }
}
