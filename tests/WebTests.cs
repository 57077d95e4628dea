/*
 * Checks the features that talk to the web backend: the version notice, coin and point sync, voice
 * recording upload and the voicemail list. Each test either starts the backend on a free loopback
 * port or leaves requests on the closed default port. It then polls with Until, because the
 * requests finish in real time.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class WebTests : GameTest
{
    [Fact]
    public void UpdateNoticeShowsWhenTheServerVersionIsHigher()
    {
        // Server version 1.5 is above the app's 1.0, so the label changes once the check returns.
        StartWeb("1.5");
        Scene();
        Assert.Equal("Beta Version 1.0", Text("VersionText"));
        Assert.True(Until(() => Text("VersionText") == "UPDATE AVAILABLE"));
    }

    [Fact]
    public void VersionThatIsNoNumberOrUnreachableLeavesTheLabel()
    {
        // Without StartWeb, requests hit the closed port, so only a warning is logged.
        Scene();
        Assert.True(Until(() => Log.Contains("[warning] Could not reach version check server")));
        Assert.Equal("Beta Version 1.0", Text("VersionText"));

        StartWeb("soon");
        // Restart rebuilds the scene against the new backend, whose non-numeric version must also
        // leave the label alone.
        Restart();
        Assert.True(Until(() => Log.Contains("[warning] Version comparison failed")));
        Assert.Equal("Beta Version 1.0", Text("VersionText"));
    }

    [Fact]
    public void CoinsGrowAndReachTheServer()
    {
        StartWeb();
        Scene();
        // 10 and then 50 coins give 60, and the server must log each stored count.
        Run("click Add10Coins", "click Add50Coins");
        Assert.Equal(60, PlayerPrefs.GetInt("Coins"));
        Assert.Equal("YOUR COINS\n60", Text("Coins"));
        Run("click Force999Coins");
        Assert.True(Until(() => Log.Contains("coins of alice: newCoins=10") && Log.Contains("newCoins=60") && Log.Contains("newCoins=999")));
    }

    [Fact]
    public void PointsSyncSendsAHigherScoreAndTalliesALowerOne()
    {
        StartWeb();
        Scene();
        Run("server set PNTZ_alice 5", "click SyncPoints");
        Assert.Equal(5, PlayerPrefs.GetInt("Points"));
        Assert.True(Until(() => Log.Contains("points of alice: newPoints=5 score=5")));

        // A lower room score of 3 keeps the saved 5; the server still receives both values.
        Run("server set PNTZ_alice 3", "click SyncPoints");
        Assert.Equal(5, PlayerPrefs.GetInt("Points"));
        Assert.True(Until(() => Log.Contains("points of alice: newPoints=5 score=3")));

        // Clearing the room variable, and then the username, each stop the sync with their own log
        // line.
        Sfs2X.SmartFoxServerStandIn.SetRoomVariable(Room, "PNTZ_alice", null);
        Run("click SyncPoints");
        Assert.Contains("No room variable found for PNTZ_alice", Log);
        PlayerPrefs.DeleteKey("Username");
        Run("click SyncPoints");
        Assert.Contains("Username not found in PlayerPrefs", Log);
    }

    [Fact]
    public void RecordedMessageIsUploadedAsWavForTheRoomAndPlayer()
    {
        StartWeb();
        Scene();
        Frames(2f);
        AudioSource music = MusicManager.Instance.audioSource;
        Run("click VoiceRecord");
        Assert.Equal("Recording...", Get<UnityEngine.UI.Text>("VoiceStatus").text);
        Assert.Equal(0f, music.volume);
        // Music is muted while recording and is back at 0.25 after about five seconds.
        Frames(5.1f);
        Assert.Equal(0.25f, music.volume);
        Assert.True(Until(() => Get<UnityEngine.UI.Text>("VoiceStatus").text == "VOICE\n(10s)"));
        // 441044 bytes is the 44-byte header plus 441000 data bytes, which is 220500 16-bit
        // samples; the room folder drops the spaces and brackets.
        Assert.Matches(@"voicemail General \(PG\)_alice_\d{8}_\d{6}\.wav from alice in GeneralPG \(441044 bytes\)", Log);
    }

    [Fact]
    public void VoiceUploaderOnlyLogsWithoutRoomPlayerOrMicrophone()
    {
        StartWeb();
        Scene();
        // An empty room name is enough for the uploader to refuse.
        GlobalManager.Instance.currentRoomName = "";
        Run("click VoiceRecord");
        Assert.Contains("[error] ❌ Missing GlobalManager info.", Log);

        Microphone.devices = new string[0];
        Restart();
        Assert.Equal("No microphone found.", Get<UnityEngine.UI.Text>("VoiceStatus").text);
        Run("click VoiceRecord");
        Assert.Contains("[error] ❌ No microphone available.", Log);
        // Six seconds later, no upload must have been made.
        Frames(6f);
        Assert.DoesNotContain("[web] voicemail", Log);
    }

    [Fact]
    public async Task VoicemailListShowsTheRoomsMessagesNewestFirstAndPlaysThem()
    {
        // Three uploads are posted, two of them for this room, in the order bob, carol, dave.
        string web = StartWeb();
        AudioClip clip = AudioClip.Create("hi", 800, 1, 8000, false);
        clip.SetData(new[] { 0.5f }, 0);
        using (HttpClient http = new HttpClient())
            foreach (var (player, room) in new[] { ("bob", "General (PG)"), ("carol", "General (PG)"), ("dave", "Other") })
                (await http.PostAsync(web + "/auth/voicemail/upload.php", new MultipartFormDataContent {
                    { new StringContent(player), "player" }, { new StringContent(room), "room" }, { new StringContent(player + ".wav"), "filename" },
                    { new ByteArrayContent(WavUtility.FromAudioClip(clip)), "file", player + ".wav" } })).EnsureSuccessStatusCode();

        Scene();
        Transform list = Get<Transform>("VoicemailList");
        // Only this room's two messages are listed, newest first, with the older row dimmed to 0.8
        // alpha.
        Assert.True(Until(() => list.childCount == 2));
        Assert.Equal(new[] { "carol", "bob" }, new[] { list.GetChild(0).Find("PlayButton/UsernameText").GetComponent<TMPro.TMP_Text>().text, list.GetChild(1).Find("PlayButton/UsernameText").GetComponent<TMPro.TMP_Text>().text });
        Assert.Equal(new[] { 1f, 0.8f }, new[] { list.GetChild(0).GetComponent<CanvasGroup>().alpha, list.GetChild(1).GetComponent<CanvasGroup>().alpha });

        // The first play button plays carol's file through an AudioSource on the global manager,
        // loaded with all 800 samples.
        Run("click PlayButton");
        AudioSource source = null;
        Assert.True(Until(() => (source = GlobalManager.Instance.GetComponent<AudioSource>()) != null && source.isPlaying));
        Assert.Equal(800, source.clip.samples);
        Assert.Contains("/auth/voicemail/carol.wav", Log);
    }
}
