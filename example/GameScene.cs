// The start does the Unity host's part and no more: it builds the game scene that a Unity scene file
// would hold (objects, components, wired fields and buttons) and turns typed lines into input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Sfs2X;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds and drives the game scene in a fixed order. Join comes first. Build then needs the
    /// manager Join returned, for its client and player name. Run is called once per typed line
    /// after that.
    /// </summary>
    public static class GameScene
    {
        /// <summary>
        /// One frame of 1/30 s, about 33 ms, handed to Host.Frame. It matches the 33 ms sleep in
        /// the wait command, so game time and wall time advance together.
        /// </summary>
        const float FrameTime = 1f / 30f;

        /// <summary>Creates the GlobalManager object and runs frames until the room is joined.</summary>
        public static GlobalManager Join(string player, string room)
        {
            // Adding the component to a fresh active object runs its Awake at once. Start, which
            // creates the client and connects, waits for the first frame.
            GlobalManager gm = new GameObject("GlobalManager").AddComponent<GlobalManager>();
            gm.playerName = player;
            gm.currentRoomName = room;
            // Runs at most 100 frames, about 3.3 s of game time at FrameTime. gm.sfs is null until
            // Start has run, hence the ?. check. If the join has not landed by then,
            // LastJoinedRoom is still null and the caller has to check it, as Program does.
            for (int i = 0; i < 100 && gm.sfs?.LastJoinedRoom == null; i++) Host.Frame(FrameTime);
            return gm;
        }

        /// <summary>Builds the game scene under an inactive root, then wakes it as a loaded scene.</summary>
        public static GameObject Build(GlobalManager gm)
        {
            GameObject root = new GameObject("GameScene");
            // The root stays inactive while it is filled, so no component's Awake, OnEnable or
            // Start runs before its fields are wired. Activating it at the end wakes them all with
            // their references in place.
            root.SetActive(false);
            Transform r = root.transform;
            // Prefabs stay under an inactive holder, as assets outside the scene.
            Transform prefabs = Make("Prefabs", r, false).transform;

            // The controller's public fields are assigned here directly, in place of the
            // references a scene file would carry.
            GameSceneController game = Add<GameSceneController>("GameController", r);
            game.MainGameAcro = Label("Acronym", r);
            game.TimerDisplay = Label("Timer", r);
            game.HighScoreBetter = Label("HighScore", r);
            game.PointsTracker = Label("Players", r);
            game.AcroPoints = Label("PointsList", r);
            game.MyPoints = Label("MyPoints", r);
            game.yourCoins = Label("Coins", r);
            game.VotedList = Add<Text>("VotedList", r);
            // These panels start inactive. They and everything under them stay hidden until some
            // script activates them.
            game.showVotes = Make("ShowVotes", r, false);
            game.showAnswers = Make("ShowAnswers", r, false);
            game.BringItBack = Make("BringItBack", r, false);
            game.Waiting4Players = Make("Waiting4Players", r, false);
            game.LCDDisplay = Make("LCDDisplay", r, false);

            // The voting round: answer buttons Button1 to Button20, each voting for its answer.
            game.votingRound = Make("VotingRound", r, false);
            RectTransform answerList = (RectTransform)Make("AnswerList", game.votingRound.transform).transform;
            answerList.gameObject.AddComponent<VerticalLayoutGroup>();
            // ButtonScaler is given the answer list itself as its container.
            answerList.gameObject.AddComponent<ButtonScaler>().container = answerList;
            for (int i = 1; i <= 20; i++)
            {
                // The copy gives each lambda its own number. Capturing the shared loop variable i
                // would make every button pass 21, its value after the loop ends.
                int choice = i;
                // Each click runs three listeners in the order they are added: UpdatePNTZForOwner,
                // then AwardPoint2, then SubmitVote, all with the same choice.
                Button button = MakeButton("Button" + i, answerList, () => game.UpdatePNTZForOwner(choice));
                button.onClick.AddListener(() => game.AwardPoint2(choice));
                button.onClick.AddListener(() => game.SubmitVote(choice));
                TextMeshProUGUI answer = Label("Answer" + i, button.transform, "Waiting for answer...");
                // Reflection fills the controller's public answer fields by name. For example, i =
                // 1 goes to "output" and i = 7 to "Acronym7". A missing field makes GetField
                // return null, and SetValue then throws.
                typeof(GameSceneController).GetField(i == 1 ? "output" : "Acronym" + i).SetValue(game, answer);
                // Each answer button gets an inactive "Check" child.
                Make("Check", button.transform, false);
            }
            // The gift buttons sit under VotingRound, which is inactive. Find only sees active
            // objects, so "click GiftButton" fails until that round is shown.
            Transform gifts = Add<Canvas>("Gift Reactions", game.votingRound.transform, false).transform;
            MakeButton("GiftButton", gifts, game.OnGiftButtonClick);
            MakeButton("PaidGiftButton", gifts, game.OnPaidGiftButtonClick);

            game.myAnswer = Field("MyAnswer", r);
            MakeButton("SubmitAnswer", r, game.SaveRoomVariables);
            game.answerFields = new[] { Field("AnswerField1", r), Field("AnswerField2", r), Field("AnswerField3", r) };
            MakeButton("SubmitAnswers", r, game.OnSubmitAnswers);
            game.NewChat = Field("NewChat", r);
            // No listener is added to this button here; it is handed to the controller as it is.
            game.sendButton = MakeButton("SendButton", r, null);
            game.chatScrollView = Add<ScrollRect>("ChatScroll", r);
            game.chatScrollView.content = (RectTransform)Make("ChatContent", game.chatScrollView.transform).transform;
            game.chatTextArea = Label("ChatText", game.chatScrollView.content);
            game.chatReactionImage = Add<Image>("ChatReaction", r, false);
            // Resources.Load returns null when no sprite exists at the path, leaving the field
            // null.
            game.lmfaoSprite = Resources.Load<Sprite>("Reactions/lmfao");
            game.omfgSprite = Resources.Load<Sprite>("Reactions/omfg");
            // This reaction template has an Image and two labels. It stays inactive under the
            // prefab holder, so only its copies take part in the scene.
            GameObject reaction = Make("Reaction", prefabs, false);
            reaction.AddComponent<Image>();
            Label("SenderLabel", reaction.transform);
            Label("ReceiverLabel", reaction.transform);
            game.reactionImagePrefab = reaction;
            game.reactionSpawnParent = Make("Reactions", r).transform;
            MakeButton("Add10Coins", r, game.SecretAdd10Coins);
            // The lambda fixes the amount at 50 for SecretAddCoins.
            MakeButton("Add50Coins", r, () => game.SecretAddCoins(50));
            MakeButton("Force999Coins", r, game.Force999CoinsTest);
            MakeButton("SyncPoints", r, game.UpdatePointsIfHigher);
            MakeButton("Pause30", r, game.Pause30);
            MakeButton("ClearPrefs", r, game.ClearAllPlayerPrefs);

            LeavePanel leave = Add<LeavePanel>("LeavePanel", r, false);
            // The event is created before a listener is added. Calling AddListener on a null field
            // would throw.
            leave.onLeaveGameConfirm = new UnityEvent();
            // Confirming leave is linked through this event to the controller's
            // OnLeaveButtonClick.
            leave.onLeaveGameConfirm.AddListener(game.OnLeaveButtonClick);
            MakeButton("LeaveConfirm", leave.transform, leave.OnLeaveGameConfirmClick);
            MakeButton("LeaveCancel", leave.transform, leave.Hide);
            // LeaveButton only shows the panel; LeaveConfirm and LeaveCancel inside it act on the
            // choice.
            MakeButton("LeaveButton", r, leave.Show);
            game.leavePanel = leave;

            WarningPanel warning = Add<WarningPanel>("WarningPanel", r, false);
            warning.warningText = Add<Text>("WarningText", warning.transform);
            MakeButton("CloseWarning", warning.transform, warning.Hide);
            // The warning button passes a fixed message to Show.
            MakeButton("WarningButton", r, () => warning.Show("Beta: rounds and scores may be reset."));

            BackgroundColorCycler background = Add<BackgroundColorCycler>("Background", r);
            background.gameObject.AddComponent<Image>();
            // The six colours go into the private instance field "colors". If no such field
            // exists, GetField returns null and SetValue throws.
            typeof(BackgroundColorCycler).GetField("colors", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(background, new[] { new Color(0.9f, 0.3f, 0.3f), new Color(0.9f, 0.7f, 0.2f), new Color(0.3f, 0.8f, 0.4f), new Color(0.2f, 0.6f, 0.9f), new Color(0.5f, 0.3f, 0.9f), new Color(0.9f, 0.3f, 0.7f) });

            AppVersionDisplay version = Add<AppVersionDisplay>("AppVersion", r);
            version.versionText = Label("VersionText", r);

            BetaDisclaimer beta = Add<BetaDisclaimer>("BetaDisclaimer", r);
            beta.panel = Make("BetaDisclaimerPanel", r, false);
            Label("DisclaimerText", beta.panel.transform, "This game is in beta.");
            MakeButton("DismissDisclaimer", beta.panel.transform, beta.OnDismissClicked);
            MakeButton("ResetDisclaimer", r, beta.ResetDisclaimer);

            BubbleWarriorMiniGame bubbles = Add<BubbleWarriorMiniGame>("BubbleWarrior", r);
            // The bubble template is active itself but inactive in the hierarchy under the prefab
            // holder. It does nothing until copied.
            bubbles.bubblePrefab = Make("Bubble", prefabs);
            bubbles.bubblePrefab.AddComponent<Image>();
            bubbles.bubblePrefab.AddComponent<Button>();
            bubbles.bubblePrefab.AddComponent<BubblePop>();
            // The bubble area is 400 by 500 units.
            bubbles.spawnArea = Area("BubbleArea", r, 400f, 500f);
            bubbles.congratsText = Label("BubbleCongrats", r, "", false);
            MakeButton("PlayBubbles", r, bubbles.StartGame);

            CatPettingGame cats = Add<CatPettingGame>("CatPetting", r);
            cats.spawnArea = Area("CatArea", r, 600f, 400f);
            // The cat image starts inactive inside a 600 by 400 area.
            cats.catImage = Add<Image>("Cat", cats.spawnArea, false);
            cats.catImage.gameObject.AddComponent<Button>();
            // Each set holds four sprites named by set and index. For example, Cat(2) gives cat2_0
            // to cat2_3.
            List<Sprite> Cat(int set) => Enumerable.Range(0, 4).Select(i => new Sprite { name = $"cat{set}_{i}" }).ToList();
            cats.spriteSet1 = Cat(1);
            cats.spriteSet2 = Cat(2);
            cats.spriteSet3 = Cat(3);
            cats.spriteSet4 = Cat(4);
            MakeButton("PlayCat", r, cats.StartGame);

            ChatManager lobbyChat = Add<ChatManager>("LobbyChat", r);
            lobbyChat.chatInput = Field("LobbyChatInput", r);
            lobbyChat.chatOutput = Label("LobbyChatOutput", r);
            lobbyChat.chatScroll = Add<ScrollRect>("LobbyChatScroll", r);
            MakeButton("LobbyChatSend", r, lobbyChat.SendChatMessage);

            Add<CleanConnector>("CleanConnector", r);
            Add<MicPermissionPriming>("MicPriming", r);

            MicTest_TMP micTest = Add<MicTest_TMP>("MicTest", r);
            // The mic buttons get no listener here; they are only assigned to MicTest_TMP.
            micTest.recordButton = MakeButton("MicRecord", r, null);
            micTest.playButton = MakeButton("MicPlay", r, null);
            micTest.statusText = Label("MicStatus", r);

            MusicManager music = Add<MusicManager>("Music", r);
            music.audioSource = music.gameObject.AddComponent<AudioSource>();
            // Blank placeholder tracks of 30 s each.
            music.musicTracks = Enumerable.Range(1, 3).Select(i => AudioClip.Create("Track" + i, 30 * 1000, 1, 1000, false)).ToArray();
            music.volumeSlider = Add<Slider>("VolumeSlider", r);
            // Mute and unmute both call TogglePause, with true and false respectively.
            music.muteButton = MakeButton("MuteButton", r, () => music.TogglePause(true)).gameObject;
            music.muteIcon = Make("MuteIcon", r);
            music.unmuteButton = MakeButton("UnmuteButton", r, () => music.TogglePause(false)).gameObject;
            music.unmuteIcon = Make("UnmuteIcon", r);
            MakeButton("PauseMusic", r, music.PauseMusic);
            MakeButton("ResumeMusic", r, music.ResumeMusic);

            PlayerStatsUI stats = Add<PlayerStatsUI>("PlayerStats", r);
            stats.looniesText = Label("Loonies", r);
            stats.pointsText = Label("StatsPoints", r);
            stats.coinsText = Label("StatsCoins", r);
            stats.specialText = Label("Special", r);
            stats.welcomeText = Label("Welcome", r);

            SecretClickTrigger spin = Add<SecretClickTrigger>("SecretSpin", r);
            spin.imageToSpin = Add<Image>("Logo", r).gameObject;
            // The button sits on the trigger's own object, and each click spins the Logo image.
            spin.gameObject.AddComponent<Button>().onClick.AddListener(spin.SpinAssignedImage);

            VoiceUploader voice = Add<VoiceUploader>("VoiceUploader", r);
            voice.recordButton = MakeButton("VoiceRecord", r, null);
            voice.statusText = Add<Text>("VoiceStatus", r);

            VoicemailListManager voicemails = Add<VoicemailListManager>("Voicemails", r);
            voicemails.voicemailItemPrefab = Make("VoicemailItem", prefabs);
            // The voicemail item template carries a PlayButton with a UsernameText label under it.
            // It stays under the inactive prefab holder.
            Button play = Add<Button>("PlayButton", voicemails.voicemailItemPrefab.transform);
            Label("UsernameText", play.transform);
            voicemails.contentParent = Make("VoicemailList", r).transform;

            Add<WebGLKeyboardManager>("KeyboardManager", r);

            Miscellanious misc = Add<Miscellanious>("Misc", r);
            misc.checkAdult = Make("CheckAdult", r, false);
            misc.adultModeToggle = Add<Toggle>("AdultModeToggle", r);
            // Flipping the toggle's value calls OnAdultModeToggleChanged with the new value.
            misc.adultModeToggle.onValueChanged.AddListener(misc.OnAdultModeToggleChanged);
            MakeButton("DiscordButton", r, misc.OpenDiscord);
            MakeButton("WebsiteButton", r, misc.OpenWebsite);
            MakeButton("AndroidButton", r, misc.OpenAndroidDownload);
            MakeButton("QuitButton", r, misc.QuitApp);
            MakeButton("QuickTest", r, misc.quicktest);

            HideButtonSetter schoolSafe = Add<HideButtonSetter>("SchoolSafe", r);
            // The school-safe setter targets the adult-mode toggle's object.
            schoolSafe.targetButton = misc.adultModeToggle.gameObject;
            MakeButton("SchoolSafeButton", r, schoolSafe.SetSchoolSafe);

            // Activating the root runs Awake and OnEnable for every active object under it. Start
            // follows before their first frame update.
            root.SetActive(true);
            // The callers of ChatManager and PlayerStatsUI.
            lobbyChat.Init(gm.GetSfsClient());
            // Points and coins come from PlayerPrefs, defaulting to 0 when unset. The name is the
            // one the server gave at login.
            stats.UpdateStats(0, PlayerPrefs.GetInt("Points", 0), PlayerPrefs.GetInt("Coins", 0), "beta", gm.playerName);
            return root;
        }

        /// <summary>
        /// The parent is set before the active state. An object made active under an inactive
        /// parent is still inactive in the hierarchy.
        /// </summary>
        static GameObject Make(string name, Transform parent, bool active = true)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent);
            go.SetActive(active);
            return go;
        }

        static T Add<T>(string name, Transform parent, bool active = true) where T : Component, new() => Make(name, parent, active).AddComponent<T>();

        static TextMeshProUGUI Label(string name, Transform parent, string text = "", bool active = true)
        {
            TextMeshProUGUI label = Add<TextMeshProUGUI>(name, parent, active);
            label.text = text;
            return label;
        }

        static TMP_InputField Field(string name, Transform parent) => Add<TMP_InputField>(name, parent);

        /// <summary>
        /// A null onClick adds no listener. This is for buttons whose owner component wires them
        /// itself.
        /// </summary>
        static Button MakeButton(string name, Transform parent, UnityAction onClick)
        {
            Button button = Add<Button>(name, parent);
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        static RectTransform Area(string name, Transform parent, float width, float height)
        {
            // Area sets a width and height on the object's RectTransform.
            RectTransform area = (RectTransform)Make(name, parent).transform;
            area.sizeDelta = new Vector2(width, height);
            return area;
        }

        /// <summary>
        /// Only active objects are searched, and the first one with a matching name wins. When
        /// nothing matches, the ArgumentException is caught by Run and printed.
        /// </summary>
        static T Find<T>(string name) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>(false).FirstOrDefault(c => c.name == name) ?? throw new ArgumentException($"no active {typeof(T).Name} named \"{name}\"");

        /// <summary>Runs one typed line: click, type, submit, key, toggle, slide, wait, show, server set/say, quit.</summary>
        public static void Run(string line)
        {
            // The line is split into at most three words, so the third keeps its inner spaces. For
            // example, "type NewChat hi all" gives "type", "NewChat" and "hi all".
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // A blank line does nothing.
            if (words.Length == 0) return;
            string name = words.Length > 1 ? words[1] : "", rest = words.Length > 2 ? words[2] : "";
            try
            {
                switch (words[0])
                {
                    case "click":
                        Button button = Find<Button>(name);
                        // A button that is not interactable is reported instead of clicked.
                        if (button.interactable) button.onClick.Invoke();
                        else Console.WriteLine($"{name} is not interactable");
                        break;
                    case "type":
                        // Text arrives through the page's on-screen keyboard bridge.
                        WebGLKeyboardManager keyboard = Find<WebGLKeyboardManager>("KeyboardManager");
                        // The field is opened before the text is passed in, and rest is "" when no
                        // text follows the name.
                        keyboard.OpenKeyboardForField(Find<TMP_InputField>(name));
                        keyboard.OnKeyboardDone(rest);
                        break;
                    case "submit":
                        TMP_InputField field = Find<TMP_InputField>(name);
                        // Submitting fires onSubmit with the field's current text, which stays
                        // unchanged.
                        field.onSubmit.Invoke(field.text);
                        break;
                    case "key":
                        Host.Press(name);
                        break;
                    case "toggle":
                        Toggle toggle = Find<Toggle>(name);
                        // Changing isOn fires the toggle's onValueChanged.
                        toggle.isOn = !toggle.isOn;
                        break;
                    case "slide":
                        // The value is parsed with the invariant culture, so "0.5" works but "0,5"
                        // or a missing value throws FormatException, which is printed.
                        Find<Slider>(name).value = float.Parse(rest, CultureInfo.InvariantCulture);
                        break;
                    case "wait":
                        // The end time is shortened by 1e-4 so float rounding adds no extra frame.
                        // "wait 1" runs about 30 frames at 1/30 s each, sleeping 33 ms between
                        // them.
                        for (double end = Time.time + double.Parse(name, CultureInfo.InvariantCulture) - 1e-4; Time.time < end; Thread.Sleep(33)) Host.Frame(FrameTime);
                        break;
                    case "show":
                        Show();
                        break;
                    case "server":
                        // The line is split again into four words, so a message keeps its spaces.
                        // "server say Bob hi all" gives "Bob" and "hi all". Missing words raise
                        // IndexOutOfRangeException, which is printed.
                        string[] server = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
                        string room = GlobalManager.Instance.currentRoomName;
                        // A value that parses as an integer is set as an int, and anything else as
                        // a string. So "server set x 30" stores 30, while "server set x ABC"
                        // stores "ABC".
                        if (server[1] == "set") SmartFoxServerStandIn.SetRoomVariable(room, server[2], int.TryParse(server[3], out int number) ? number : server[3]);
                        else if (server[1] == "say") SmartFoxServerStandIn.SendPublicMessage(room, server[2], server[3]);
                        else throw new ArgumentException("server set VAR VALUE | server say USER TEXT");
                        break;
                    case "quit":
                        Application.Quit();
                        break;
                    default:
                        throw new ArgumentException("commands: click, type, submit, key, toggle, slide, wait, show, server set, server say, quit");
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                // Only these three exception types are printed. Any other leaves Run, and
                // Program's loop does not catch it.
                Console.WriteLine("? " + e.Message);
            }
        }

        // Every active object's name, with its text where it has one.
        static void Show()
        {
            // Only active objects are listed. Newlines are shown as \n so each object stays on one
            // line.
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>(false))
            {
                // The first text found wins: a TextMeshPro text, then a legacy Text, then an input
                // field. An empty label prints as "Name: " rather than the bare name.
                string text = t.GetComponent<TMP_Text>()?.text ?? t.GetComponent<Text>()?.text ?? t.GetComponent<TMP_InputField>()?.text;
                Console.WriteLine(text == null ? t.name : $"{t.name}: {text.Replace("\n", "\\n")}");
            }
        }
    }
}
