/*
 * Drives whole rounds through typed commands, each followed by one frame: server-side room
 * variable changes, typing, clicks and key presses. Assertions read room variables, labels, active
 * panels, PlayerPrefs and the captured log. Tests that need the web backend start it first and
 * poll with Until.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Sfs2X;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using Xunit;

public class RoundTests : GameTest
{
    [Fact]
    public void TypedAnswerGoesIntoTheFirstFreeSlotAndShowsOnItsButton()
    {
        Scene();
        // Variable1 is already taken, so the answer must go into Variable2 with its owner, trimmed
        // of the surrounding spaces, and the field is then emptied.
        Run("server set Variable1 Another Big Claim", "type MyAnswer  Always Be Coding ", "click SubmitAnswer");

        Assert.Equal("Always Be Coding", Variable("Variable2").GetStringValue());
        Assert.Equal("alice", Variable("V2Owner").GetStringValue());
        Assert.Equal("Always Be Coding", Text("Answer2"));
        Assert.Equal("", Get<TMPro.TMP_InputField>("MyAnswer").text);
        Assert.True(Active("Waiting4Players"));
    }

    [Fact]
    public void BannedWordsEmptyAnswersAndFullSlots()
    {
        Scene();
        // A banned phrase in the default room and a whitespace-only answer both leave Variable1
        // unset.
        Run("type MyAnswer Big Ass Cat", "click SubmitAnswer", "type MyAnswer   ", "click SubmitAnswer");
        Assert.Null(Variable("Variable1"));
        Assert.Equal("", Get<TMPro.TMP_InputField>("MyAnswer").text);

        // With all twenty slots filled, the answer is dropped and the voting round is shown.
        for (int i = 1; i <= 20; i++) Run($"server set Variable{i} answer {i}");
        Run("type MyAnswer One More", "click SubmitAnswer");
        Assert.True(Active("VotingRound"));
        Assert.DoesNotContain(GlobalManager.Instance.sfs.LastJoinedRoom.GetVariables(), v => v.GetStringValue() == "One More");

        // Resetting both worlds while keeping the PlayerPrefs file lets the same phrase be retried
        // in a room that allows it.
        Host.Reset();
        SmartFoxServerStandIn.Reset();
        Scene("alice", "Grown-ups");
        Run("type MyAnswer Big Ass Cat", "click SubmitAnswer");
        Assert.Equal("Big Ass Cat", Variable("Variable1").GetStringValue());
    }

    [Fact]
    public void AnswersAppearOnTheirButtonsAndWaitingButtonsHide()
    {
        Scene();
        Run("server set TheClock 22", "server set Variable1 First", "server set Variable3 Third");

        // Empty slots keep the placeholder text, and their buttons stay hidden.
        Assert.Equal(new[] { "First", "Waiting for answer...", "Third" }, new[] { Text("Answer1"), Text("Answer2"), Text("Answer3") });
        Assert.True(Active("Button1") && Active("Button3"));
        Assert.False(Active("Button2"));
        Assert.False(Active("Button20"));
    }

    [Fact]
    public void VoteRaisesTheOwnersPointsAndRecordsTheOwner()
    {
        Scene();
        SmartFox bob = Player("bob");
        bob.Send(new SetRoomVariablesRequest(new RoomVariable[] { new SFSRoomVariable("V1Owner", "bob"), new SFSRoomVariable("Variable1", "Bob's Best Answer") }));
        // Setting the clock to 22 opens voting, as RoundDisplayFollowsTheRoomVariables shows.
        Run("server set PNTZ_bob 0", "server set TheClock 22", "server set TheClock 21");

        Get<GameSceneController>("GameController").SubmitVote(2);
        Assert.Null(Variable("VOTED_alice"));
        Run("click Button1");

        Assert.Equal(1, Variable("PNTZ_bob").GetIntValue());
        // Both the Voted_ and the VOTED_ key must name bob as the owner voted for.
        Assert.Equal("bob", Variable("Voted_alice").GetStringValue());
        Assert.Equal("bob", Variable("VOTED_alice").GetStringValue());
        Assert.Contains("bob: 1 votes", Get<UnityEngine.UI.Text>("VotedList").text);
        Assert.False(Active("VotingRound"));
        Assert.True(Get<Canvas>("Gift Reactions").gameObject.activeSelf);
    }

    [Fact]
    public void RoundDisplayFollowsTheRoomVariables()
    {
        Scene();
        Run("server set rage ABC", "server set HighScore 42", "server set PNTZ_alice 3", "server set PNTZ_bob 0");
        // Each entry reads clock|acronym|timer. The acronym goes from STARTING to ACRORAGE to
        // blank before showing the rage value at 116, and the timer label reads Time to vote! at
        // 23.
        string[] expected = { "120|STARTING|", "118|ACRORAGE|", "117||", "116|ABC|", "115|ABC|Time: 90s", "90|ABC|Time: 66s", "85|ABC|Time: 60s", "23|ABC|Time to vote!", "10|ABC|10s" };
        foreach (string step in expected)
        {
            string clock = step.Split('|')[0];
            Run("server set TheClock " + clock);
            Assert.Equal(step, $"{clock}|{Text("Acronym")}|{Text("Timer")}");
            // BringItBack appears from clock 117 downward, and the LCD display from 116 downward.
            Assert.Equal(int.Parse(clock) <= 117, Active("BringItBack"));
            Assert.Equal(int.Parse(clock) <= 116, Active("LCDDisplay"));
        }
        Assert.False(Active("VotingRound"));
        Run("server set TheClock 22");
        Assert.True(Active("VotingRound"));

        Assert.Equal("HIGH SCORE: 42", Text("HighScore"));
        // PNTZ_bob is 0, and bob must not appear in this exact text.
        Assert.Equal("alice <b>3</b>\n", Text("PointsList"));
        Frames(20f);
        Assert.Equal("Players: 2", Text("Players"));
    }

    [Fact]
    public void RoundResetClearsAnswersAndSyncsPointsAndPauseSetsThirtySeconds()
    {
        StartWeb();
        Scene();
        Run("server set PNTZ_alice 4", "server set Variable1 Old Answer", "server set V1Owner bob");
        // Going from clock 1 to 50 ends the round: points are checked exactly once, answers and
        // owners are cleared, and the room points are saved to PlayerPrefs.
        Run("server set TheClock 1");
        Frames(1f);
        Run("server set TheClock 50");
        Assert.Single(Regex.Matches(Log, "Points check"));
        Assert.Equal("Waiting for answer...", Text("Answer1"));
        Assert.Null(Variable("Variable1"));
        Assert.Null(Variable("V1Owner"));
        Assert.Equal(4, PlayerPrefs.GetInt("Points"));

        // Clock 0 runs a single round reset across its frames, and that reset clears the newer
        // answer as well.
        Run("server set Variable2 Newer", "server set TheClock 0");
        Frames(1f);
        Assert.Single(Regex.Matches(Log, "Resetting Game Round"));
        Assert.Equal("Waiting for answer...", Text("Answer2"));
        Assert.True(Active("BringItBack"));

        // Pause30 sets PAUSE to 30, and the saved points reach the server, which shows in its log.
        Run("server set TheClock 50", "click Pause30");
        Assert.Equal(30, Variable("PAUSE").GetIntValue());
        Assert.True(Until(() => Log.Contains("points of alice: newPoints=4")));
    }

    [Fact]
    public void GiftsPostAReactionAndThePaidOneCostsACoin()
    {
        StartWeb();
        Scene();
        Run("server set V1Owner bob", "server set Variable1 Bob Was Here", "server set PNTZ_bob 0", "server set TheClock 22", "click Button1");
        Run("click GiftButton");
        Assert.Contains("<b>alice:</b></color> <i>reacted to bob's answer</i>", Text("ChatText"));

        // With no coins, the paid gift only logs a refusal and adds no chat line.
        Run("click PaidGiftButton");
        Assert.Contains("Not enough coins to send gift.", Log);
        Assert.Single(Text("ChatText").Split('\n'), l => l.Contains("reacted"));

        // With 2 coins, the paid gift costs one, updates the label, adds a second reaction line
        // and sends the new count to the server.
        PlayerPrefs.SetInt("Coins", 2);
        Run("click PaidGiftButton");
        Assert.Equal(1, PlayerPrefs.GetInt("Coins"));
        Assert.Equal("YOUR COINS\n1", Text("Coins"));
        Assert.Equal(2, Text("ChatText").Split('\n').Count(l => l.Contains("reacted")));
        Assert.True(Until(() => Log.Contains("coins of alice: newCoins=1")));
    }

    [Fact]
    public void ChatLinesAreSentThreeWaysAndReceivedLinesShow()
    {
        Scene();
        // The same send happens three ways: through the send button, the Return key and submitting
        // the field.
        Run("type NewChat hello all", "click SendButton", "type NewChat second", "key Return", "type NewChat third", "submit NewChat");
        Assert.Equal("", Get<TMPro.TMP_InputField>("NewChat").text);
        Run("server say bob hi alice");
        string chat = Text("ChatText");
        Assert.Equal(new[] { "hello all", "second", "third", "hi alice" }, chat.Split('\n').Where(l => l != "").Select(l => l.Split("</color> ")[1]));
        Assert.StartsWith("<color=#ffcc00><b>alice:</b></color>", chat);
    }

    [Fact]
    public void ReactionsShowOneAtATimeInsteadOfAChatLine()
    {
        Scene();
        // A line starting with ar- and the second phrase are both shown as reaction images, queued
        // one at a time, instead of as chat.
        Run("server say bob ar-wow", "server say bob Kootenay!");
        Transform reactions = Get<Transform>("Reactions");
        Assert.Equal(1, reactions.childCount);
        Assert.Equal("Reactions/wow", reactions.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal("alice", reactions.GetChild(0).Find("ReceiverLabel").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal("", Text("ChatText"));

        // The first reaction is gone by 2.1 seconds, and the next one is shown by 2.3.
        Frames(2.1f);
        Assert.Equal(0, reactions.childCount);
        Frames(0.2f);
        Assert.Equal(1, reactions.childCount);
        Assert.Equal("Reactions/lmfao", reactions.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite.name);
    }

    [Fact]
    public void LeaveConfirmLeavesTheRoomAndLoadsTheLobby()
    {
        Scene();
        SmartFox bob = Player("bob");
        bool aliceLeft = false;
        bob.AddEventListener(Sfs2X.Core.SFSEvent.USER_EXIT_ROOM, e => aliceLeft = ((Sfs2X.Entities.User)e.Params["user"]).Name == "alice");
        // Confirming leave must close the panel and send a room exit that bob's client receives.
        Run("click LeaveButton", "click LeaveConfirm");
        Assert.False(Active("LeavePanel"));
        bob.ProcessEvents();
        Assert.True(aliceLeft);

        // After 0.4 seconds the lobby scene is active, the game controller is gone and the global
        // manager survives.
        Frames(0.4f);
        Assert.Equal("Lobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Empty(Object.FindObjectsOfType<GameSceneController>(true));
        Assert.NotNull(GlobalManager.Instance);
    }

    [Fact]
    public void ClearAllPlayerPrefsRemovesEveryKey()
    {
        Scene();
        Run("click Add10Coins", "click ClearPrefs");
        Assert.False(PlayerPrefs.HasKey("Coins") || PlayerPrefs.HasKey("Username") || PlayerPrefs.HasKey("MusicVolume"));
        // Reassigning the path reloads the saved file, so Coins must be gone on disk as well.
        PlayerPrefs.filePath = PlayerPrefs.filePath;
        Assert.False(PlayerPrefs.HasKey("Coins"));
    }

    [Fact]
    public void SubmittedAnswerFieldsAreLoggedInOrderAndFocusReturnsToChat()
    {
        Scene();
        Run("type AnswerField1  one ", "type AnswerField2 two", "click SubmitAnswers");
        // Fields are logged trimmed and in order, with the empty one included; carriage returns
        // are stripped so the check holds with either line ending.
        Assert.Contains("Answer 1: one\nAnswer 2: two\nAnswer 3: \n", Log.Replace("\r", ""));
        Assert.True(Get<TMPro.TMP_InputField>("NewChat").isFocused);
    }
}
