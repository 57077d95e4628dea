/*
 * Tests the game's components end to end by driving them as a player and a server would. Every
 * test calls Scene(), then steps the game with Run commands such as click, type, submit, slide,
 * toggle, key and server lines, advances time with Frames or Host.Frame, and calls Restart for a
 * new start. Each test then checks widget state through Get, Text and Active, the console text in
 * Log, PlayerPrefs and MusicManager.Instance. Some tests change shared static state, such as
 * PlayerPrefs, Microphone.devices and Application.platform, before or during their steps.
 */
using System;
using System.Linq;
using Sfs2X;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : GameTest
{
    [Fact]
    public void PanelsShowAndHideAndEscapeClosesTheLeavePanel()
    {
        Scene();
        Run("click WarningButton");
        Assert.True(Active("WarningPanel"));
        Assert.Equal("Beta: rounds and scores may be reset.", Get<Text>("WarningText").text);
        Run("click CloseWarning", "click LeaveButton");
        Assert.False(Active("WarningPanel"));
        Assert.True(Active("LeavePanel"));
        // Escape is sent only after the leave panel is shown open, so the last check proves that
        // the key closes that panel.
        Run("key Escape");
        Assert.False(Active("LeavePanel"));
    }

    [Fact]
    public void BetaDisclaimerStaysDismissedUntilReset()
    {
        Scene();
        Assert.True(Active("BetaDisclaimerPanel"));
        Run("click DismissDisclaimer");
        Assert.False(Active("BetaDisclaimerPanel"));
        // Restart shows that the dismissal outlives a new start. After ResetDisclaimer the panel
        // still stays hidden in the running session and returns only at the next Restart.
        Restart();
        Assert.False(Active("BetaDisclaimerPanel"));
        Run("click ResetDisclaimer");
        Assert.False(Active("BetaDisclaimerPanel"));
        Restart();
        Assert.True(Active("BetaDisclaimerPanel"));
    }

    [Fact]
    public void AnswerButtonsGetTheHeightForTheirCountCappedAt80()
    {
        Scene();
        // With the clock at 22 and a second answer set, the first button's height is capped at 80,
        // both in its LayoutElement and in its RectTransform's sizeDelta.
        Run("server set TheClock 22", "server set Variable2 second");
        LayoutElement layout = Get<Button>("Button1").GetComponent<LayoutElement>();
        Assert.Equal(80f, layout.preferredHeight);
        Assert.Equal(80f, ((RectTransform)layout.transform).sizeDelta.y);

        // Setting Variable3 through Variable10 raises the answer count. That shrinks the minimum
        // and preferred heights to 62 and sets flexibleHeight to 0, so the buttons do not grow
        // into spare space.
        for (int i = 3; i <= 10; i++) Run($"server set Variable{i} answer {i}");
        Assert.Equal(new[] { 62f, 62f, 0f }, new[] { layout.minHeight, layout.preferredHeight, layout.flexibleHeight });
        // Button11 lies outside the sizing and must not get a LayoutElement.
        Assert.Null(Get<Button>("Button11").GetComponent<LayoutElement>());
    }

    [Fact]
    public void ChatManagerSendsEscapesAndStopsAfterCleanup()
    {
        Scene();
        Run("type LobbyChatInput  <b>hi</b> ", "click LobbyChatSend", "server say <i>eve hey");
        Assert.Equal("", Get<TMPro.TMP_InputField>("LobbyChatInput").text);
        // Each '<', in the message and in the sender's name alike, is wrapped in noparse so that a
        // tag prints as text. The sender is shown in bold gold with a colon, and each message ends
        // its own line; the server line "<i>eve hey" gives the sender "<i>eve" and the text "hey".
        string expected = "<color=#ffcc00><b>alice:</b></color> <noparse><</noparse>b>hi<noparse><</noparse>/b>\n"
            + "<color=#ffcc00><b><noparse><</noparse>i>eve:</b></color> hey\n";
        Assert.Equal(expected, Text("LobbyChatOutput"));

        // Input made only of spaces must be refused with a warning, not sent.
        Run("type LobbyChatInput    ", "submit LobbyChatInput");
        Assert.Contains("[warning] ⚠️ Chat message is empty.", Log);
        // After Cleanup, a further server message must leave the chat output exactly as it was.
        Get<ChatManager>("LobbyChat").Cleanup();
        Run("server say bob later");
        Assert.Equal(expected, Text("LobbyChatOutput"));
    }

    [Fact]
    public void CleanConnectorLogsRoomsAndLostOrFailedConnections()
    {
        Scene();
        Player("bob", "Side Room");
        Host.Frame(0.1f);
        Assert.Contains("✅ Connected to AcroRage-Clean zone!", Log);
        // Removing '\r' lets the expected two-line text match when the console writes \r\n line
        // ends.
        Assert.Contains("📦 Room count: 1\n🧩 Room found: General (PG) (1 users)", Log.Replace("\r", ""));
        Assert.Contains("➕ New room added: Side Room", Log);

        // With the server stopped, the connected component must log the lost connection, and a
        // newly added CleanConnector must log a refused connection, within one 0.1-second frame.
        SmartFoxServerStandIn.Stop();
        new GameObject("Late").AddComponent<CleanConnector>();
        Host.Frame(0.1f);
        Assert.Contains("[warning] ⚠️ Lost connection to SmartFoxServer (AcroRage-Clean zone).", Log);
        Assert.Contains("[error] ❌ Connection failed: connection refused", Log);
    }

    [Fact]
    public void SchoolSafeHidesTheTargetAndSavesTheFlag()
    {
        Scene();
        Run("click SchoolSafeButton");
        Assert.False(Active("AdultModeToggle"));
        // Setting filePath to itself drops the prefs held in memory. The GetInt below therefore
        // reads the file, which proves that the click saved the flag to disk.
        PlayerPrefs.filePath = PlayerPrefs.filePath;
        Assert.Equal(1, PlayerPrefs.GetInt("schoolsafe"));

        // With targetButton cleared, the next click must log a warning.
        Get<HideButtonSetter>("SchoolSafe").targetButton = null;
        Run("click SchoolSafeButton");
        Assert.Contains("[warning] ⚠ No targetButton assigned in Inspector.", Log);
    }

    [Fact]
    public void MicrophoneIsPrimedForATenthOfASecondOnlyWhenThereIsOne()
    {
        Scene();
        // Right after start the test microphone is recording. At 0.15 seconds, past the tenth of a
        // second, its position must be back to 0.
        Assert.True(Microphone.GetPosition("Test Mic") > 0);
        Frames(0.15f);
        Assert.Equal(0, Microphone.GetPosition("Test Mic"));

        // With no devices and a new start, no priming may be tried, so no error for a missing
        // device may be logged.
        Microphone.devices = new string[0];
        Restart();
        Frames(0.15f);
        Assert.DoesNotContain("Microphone: no such device", Log);
    }

    [Fact]
    public void MicTestRecordsAndPlaysBack()
    {
        Scene();
        Run("click MicPlay");
        Assert.Equal("No recording found.", Text("MicStatus"));
        Run("click MicRecord");
        Assert.Equal("Recording...", Text("MicStatus"));
        Frames(0.5f);
        Run("click MicRecord", "click MicPlay");
        Assert.Equal("Playing back...", Text("MicStatus"));
        AudioSource playback = Get<MicTest_TMP>("MicTest").GetComponent<AudioSource>();
        Assert.True(playback.isPlaying);
        // The clip has 441000 samples, which is 10 seconds at 44100 Hz, after half a second of
        // recording. So its length does not follow the time recorded.
        Assert.Equal(441000, playback.clip.samples);

        Microphone.devices = new string[0];
        Restart();
        // Without a microphone, the status must say so and both buttons must be disabled.
        Assert.Equal("No microphone detected.", Text("MicStatus"));
        Assert.False(Get<Button>("MicRecord").interactable || Get<Button>("MicPlay").interactable);
    }

    [Fact]
    public void MusicFadesInAtTheSavedVolumeFollowsTheSliderAndPauses()
    {
        // The volume is saved before Scene, so it is read at start. Music starts below 0.1 and
        // must reach exactly 0.5 by 1.6 seconds.
        PlayerPrefs.SetFloat("MusicVolume", 0.5f);
        Scene();
        AudioSource source = MusicManager.Instance.audioSource;
        Assert.True(source.isPlaying);
        Assert.True(source.volume < 0.1f);
        Frames(1.6f);
        Assert.Equal(0.5f, source.volume);

        Run("slide VolumeSlider 0.4");
        Assert.Equal(0.4f, source.volume);
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("MusicVolume"));
        // Sliding to 0 must also save IsMuted as 1.
        Run("slide VolumeSlider 0");
        Assert.Equal(1, PlayerPrefs.GetInt("IsMuted"));

        Run("click PauseMusic");
        Assert.False(source.isPlaying);
        Run("click ResumeMusic");
        Assert.True(source.isPlaying);

        // A second MusicManager must be gone after one frame, while the first stays Instance with
        // the same AudioSource.
        MusicManager second = new GameObject("Music2").AddComponent<MusicManager>();
        Host.Frame(0.1f);
        Assert.True(second == null);
        Assert.Same(source, MusicManager.Instance.audioSource);
    }

    [Fact]
    public void MuteSurvivesANewStartAndSwapsTheButtons()
    {
        Scene();
        Run("click MuteButton");
        Assert.False(MusicManager.Instance.audioSource.isPlaying);
        Restart();
        Assert.False(MusicManager.Instance.audioSource.isPlaying);
        // Active is passed as a method group for each name. After a Restart the mute must hold,
        // with the unmute button and icon shown and the mute ones hidden.
        Assert.Equal(new[] { false, false, true, true }, new[] { "MuteButton", "MuteIcon", "UnmuteButton", "UnmuteIcon" }.Select(Active));

        Run("click UnmuteButton");
        Assert.True(MusicManager.Instance.audioSource.isPlaying);
        Restart();
        Assert.True(MusicManager.Instance.audioSource.isPlaying);
        Assert.Equal(new[] { true, true, false, false }, new[] { "MuteButton", "MuteIcon", "UnmuteButton", "UnmuteIcon" }.Select(Active));
    }

    [Fact]
    public void MusicCrossfadesToTheNextTrackWhenOneEnds()
    {
        Scene();
        MusicManager music = MusicManager.Instance;
        int first = Array.IndexOf(music.musicTracks, music.audioSource.clip);
        // About 30 seconds plays the first track out. Within 3.2 seconds more, the next of the
        // three tracks must be playing at 0.25, wrapping round with % 3, so index 2 is followed by
        // index 0.
        Frames(30f);
        Assert.False(music.audioSource.isPlaying);
        Frames(3.2f);
        Assert.Same(music.musicTracks[(first + 1) % 3], music.audioSource.clip);
        Assert.True(music.audioSource.isPlaying);
        Assert.Equal(0.25f, music.audioSource.volume);
    }

    [Fact]
    public void PlayerStatsShowBothForms()
    {
        Scene();
        Assert.Equal("Welcome alice (beta) Coins: 0", Text("Special"));
        string[] texts = { "Loonies", "StatsPoints", "StatsCoins", "Special", "Welcome" };
        // With a name given, Welcome shows that name and the points and coins, each on its own
        // line.
        PlayerStatsUI.Instance.UpdateStats(7, 12, 3, "vip", "bob");
        Assert.Equal(new[] { "Loonies: 7", "Points: 12", "Coins: 3", "Welcome bob (vip) Coins: 3", "Welcome bob\nPoints: 12\nCoins: 3" }, texts.Select(Text));
        // Without a name, the special text becomes "Special: vip" and Welcome uses the tag in
        // place of the name, with a space before Points.
        PlayerStatsUI.Instance.UpdateStats(7, 12, 3, "vip");
        Assert.Equal(new[] { "Loonies: 7", "Points: 12", "Coins: 3", "Special: vip", "Welcome vip\n Points: 12\nCoins: 3" }, texts.Select(Text));
    }

    [Fact]
    public void SecretSpinTurnsAndEndsAtItsExactEndRotationAfterHalfASecond()
    {
        Scene();
        Transform logo = Get<Transform>("Logo");
        Quaternion start = logo.rotation;
        // end is start turned a full 360 degrees about z, and the spin must finish at exactly that
        // quaternion.
        Quaternion end = start * Quaternion.Euler(0f, 0f, 360f);
        Run("click SecretSpin");
        Frames(0.25f);
        // For unit quaternions, the absolute dot product is near 1 when they face alike and 0 at a
        // half turn, since cos 90° is 0. Below 0.5 therefore rules out a logo still at its start.
        Quaternion half = logo.rotation;
        // Half way round, the logo faces the other way: far from its start.
        Assert.True(Math.Abs(start.x * half.x + start.y * half.y + start.z * half.z + start.w * half.w) < 0.5f);
        // 0.25 plus 0.35 seconds passes the half-second spin, so it must have ended.
        Frames(0.35f);
        Assert.Equal(end, logo.rotation);
    }

    [Fact]
    public void KeyboardFillsTheFieldItWasOpenedFor()
    {
        Scene();
        Run("type NewChat hello");
        Assert.Equal("hello", Get<TMPro.TMP_InputField>("NewChat").text);

        WebGLKeyboardManager keyboard = Get<WebGLKeyboardManager>("KeyboardManager");
        // Of the four platforms tried, only Android and IPhonePlayer count as a mobile browser.
        Assert.False(keyboard.IsMobileBrowser());
        Application.platform = RuntimePlatform.Android;
        Assert.True(keyboard.IsMobileBrowser());
        Application.platform = RuntimePlatform.IPhonePlayer;
        Assert.True(keyboard.IsMobileBrowser());
        Application.platform = RuntimePlatform.WebGLPlayer;
        Assert.False(keyboard.IsMobileBrowser());
    }

    [Fact]
    public void LinksQuitAndAdultMode()
    {
        Scene();
        Run("click DiscordButton", "click WebsiteButton", "click AndroidButton", "click QuickTest");
        // The trailing newline keeps the site's address from matching inside the longer download
        // address, so each link must have its own "[open url]" line.
        foreach (string url in new[] { "https://discord.gg/INVITE_CODE\n", "https://solmera.example\n", "https://solmera.example/downloads/android/solmera.apk\n" })
            Assert.Contains("[open url] " + url, Log.Replace("\r", ""));
        // With adult mode off, QuickTest shows the CheckAdult prompt.
        Assert.True(Active("CheckAdult"));

        Run("toggle AdultModeToggle", "click QuickTest");
        Assert.False(Active("CheckAdult"));
        Assert.True(Miscellanious.IsAdultModeEnabled());
        // The toggle's state must survive a new start.
        Restart();
        Assert.True(Get<Toggle>("AdultModeToggle").isOn);
        Run("click QuitButton");
        // Quitting must raise Host.quitRequested, which Application.Quit sets after saving
        // PlayerPrefs.
        Assert.True(Host.quitRequested);
    }
}
