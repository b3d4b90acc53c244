/*
 * Drives the settings popup, the audio mutes, music hand-over, Facebook login and logout, score
 * posting and the energy timer through scripted clicks on named scene objects. Each test then
 * reads popup states, the pages present in the scene, or what Engine, GameAnalytics, Analytics and
 * FB recorded. Tests that call Restart and then Game.Settle check that what one start saved
 * through PlayerPrefs is read back by the next start.
 */
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using GameAnalyticsSDK;
using StandIn;
using TypeDefine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class SettingsAndServicesTests : GameTest
{
    /// <summary>
    /// Matches by exact name across every Transform that FindObjectsOfType returns, so a page
    /// counts as shown whenever any object with that name is found.
    /// </summary>
    static bool Shown(string name)
    {
        return Object.FindObjectsOfType<Transform>().Any(t => t.name == name);
    }

    [Fact]
    public void TheSettingsPagesSwitchAndConnectReadsConnect()
    {
        Game.MinSettle = 1.5f;
        Game.Run("click Settings");
        Assert.Equal(ePOPUPSTATE.ePOPUPSTATE_SHOW, Find<PopupLogic>("SettingsPopup").EState);
        Assert.Equal("connect", Find<Text>("Connect").text);

        // Each page switch is checked from both sides, so the outgoing page must be gone as well
        // as the new one present.
        Game.Run("click Credits");
        Assert.True(Shown("CreditsPage") && !Shown("SettingsPage"));
        Game.Run("click BackToSettings");
        Game.Run("click Tos");
        Assert.True(Shown("TermsPage") && !Shown("CreditsPage"));
        Game.Run("click BackToSettings");
        Assert.True(Shown("SettingsPage") && !Shown("TermsPage"));
        // After several presses the Tos button must be back at unit scale, so no press leaves the
        // button scaled.
        Assert.Equal(Vector3.one, Find<Button>("Tos").transform.localScale);
        // Click plus only 0.1 s of frames starts the Credits switch without letting it settle, so
        // Tos is pressed while that switch may still be running; the check after it requires that
        // only TermsPage ends up present.
        Game.Click("Credits");
        Game.Frames(0.1f);
        Game.Run("click Tos");
        Assert.True(Shown("TermsPage") && !Shown("CreditsPage") && !Shown("SettingsPage"));
        Game.Run("click BackToSettings");

        Game.Run("click CloseSettings");
        Assert.Equal(ePOPUPSTATE.ePOPUPSTATE_HIDDEN, Find<PopupLogic>("SettingsPopup").EState);
    }

    [Fact]
    public void SettingsClosedInALevelPutTheGamePopupBackLittle()
    {
        StartLevel("Tutorial1");
        Game.Run("click Settings");
        Assert.Equal(ePOPUPSTATE.ePOPUPSTATE_SHOW, Find<PopupLogic>("SettingsPopup").EState);

        Game.Run("click CloseSettings");
        Assert.Equal(ePOPUPSTATE.ePOPUPSTATE_HIDDEN, Find<PopupLogic>("SettingsPopup").EState);
        // Closing settings inside a level must return the level's GamePopup to its small state,
        // not leave it hidden.
        Assert.Equal("PopupAnimationShowLittle", Find<PopupLogic>("GamePopup").GetComponent<Animator>().CurrentState);
    }

    [Fact]
    public void MutingStopsTheMusicAndSilencesSoundsAndLastsToTheNextStart()
    {
        Game.Run("click Settings");
        Game.Run("click Music");
        Assert.True(AudioManager.Instance.BMusicMuted);
        Assert.False(AudioManager.Instance.IsPlaying());

        Game.Run("click Sound");
        // The menu music played earlier would otherwise still be in the list, so only sounds
        // played after the mute are counted.
        Engine.PlayedClips.Clear();
        AudioManager.Instance.PlaySound(AudioManager.eGAME_SOUND.GAME_SOUND_WIN);
        Assert.Empty(Engine.PlayedClips);

        // Both mute flags must survive a restart, and the music must stay stopped after settling.
        Restart();
        Game.Settle();
        Assert.True(AudioManager.Instance.BMusicMuted && AudioManager.Instance.BSoundMuted);
        Assert.False(AudioManager.Instance.IsPlaying());

        Game.Run("click Settings");
        Game.Run("click Music");
        Assert.True(AudioManager.Instance.IsPlaying());
        Game.Run("click Sound");
        AudioManager.Instance.PlaySound(AudioManager.eGAME_SOUND.GAME_SOUND_WIN);
        // The exact list, with PlayedClips last cleared before the mute, means that unmuting music
        // restarts the menu track and the win sound then reaches Engine once.
        Assert.Equal(new[] { "menu_music", "win" }, Engine.PlayedClips);

        Restart();
        Game.Settle();
        Assert.False(AudioManager.Instance.BMusicMuted || AudioManager.Instance.BSoundMuted);
        Assert.True(AudioManager.Instance.IsPlaying());
    }

    [Fact]
    public void MusicIsQueuedFadedAndLooped()
    {
        Game.Settle();
        AudioSource menu = Object.FindObjectsOfType<AudioSource>().Single(s => s.isPlaying);
        GameObject song = new GameObject("Song");
        song.AddComponent<AudioSource>().clip = new AudioClip("song");

        AudioManager.Instance.PlayAudio(song, true);
        Game.Frames(0.5f);
        // Half a second into the change, the old menu source must sit near half volume, so it is
        // still fading rather than cut off or untouched.
        Assert.InRange(menu.volume, 0.4f, 0.6f);
        Game.Frames(1);

        // Unity's overloaded equality makes a destroyed component compare equal to null, so this
        // checks that the faded-out menu source was destroyed.
        Assert.True(menu == null);
        AudioSource playing = Object.FindObjectsOfType<AudioSource>().Single(s => s.isPlaying);
        Assert.Equal("song", playing.clip.name);
        Assert.True(playing.loop);
        Assert.Equal(1, playing.volume);
    }

    [Fact]
    public void AFacebookLoginIsRefusedAndTheMenuRefreshes()
    {
        Game.Run("click FacebookConnect");
        // A refused login must be reported to both GameAnalytics and Unity Analytics.
        Assert.Contains("Error:eERROR_FACEBOOKLOGIN", GameAnalytics.SentEvents);
        Assert.Contains(UnityEngine.Analytics.Analytics.SentEvents, e => e.Key == "ErrorEvent");

        // The menu is first switched to its Facebook layout so that the failed login below can be
        // seen switching it back.
        Find<MainMenu>("MainMenu").HideFB();
        GameManager.Instance.FbLogic.CallFBLogin();
        Assert.True(Shown("NoFacebookLayout") && !Shown("FacebookLayout"));

        FacebookLogic.CallFBLogout();
        Assert.Contains("FacebookLogout", GameAnalytics.SentEvents);
    }

    [Fact]
    public void ACompletedLevelPostsTheTotalAndReadsTheScoresBack()
    {
        StartLevel("Tutorial1");
        Swipes("RU");

        // The exact, ordered list requires one score post followed by one leaderboard read, and no
        // other requests.
        Assert.Equal(new[] { "POST /me/scores", "GET /app/scores?fields=score,user" }, FB.Requests);
        Assert.Empty(GameManager.Instance.GetHighScores().arrHighscores);
        // An empty leaderboard reply leaves no rows and no entry for the player.
        Assert.Null(GameManager.Instance.GetHighScores().ownEntry);
    }

    [Fact]
    public void TheEnergyTimeIsSavedLoadedAndCountsDownFromFiveMinutes()
    {
        Game.Settle();
        // Five minutes is 300 s; the lower bound of 299 allows for time passing during settling.
        Assert.InRange(GameManager.Instance.GetEnergyManager().GetTimeUntilNextEnergyInSeconds(), 299, 300);
        Engine.SendMessageToAll("OnApplicationQuit");
        // Quitting must write LastTime into the prefs file.
        Assert.Contains("LastTime", File.ReadAllText(PrefsFile));

        // Backdating LastTime by 120 s and restarting should leave 300 − 120 = 180 s; the ranges
        // allow up to 2 s more to elapse, and the millisecond and second getters must agree.
        PlayerPrefs.SetString("LastTime", DateTime.Now.AddSeconds(-120).ToString());
        PlayerPrefs.Save();
        Restart();
        Game.Settle();
        EnergyManager energy = GameManager.Instance.GetEnergyManager();
        Assert.InRange(energy.GetTimeUntilNextEnergyInMillis(), 178000, 180000);
        Assert.InRange(energy.GetTimeUntilNextEnergyInSeconds(), 178, 180);
    }
}
