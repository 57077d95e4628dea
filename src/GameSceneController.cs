/*
 * Runs the in-room screen of a timed round game on a SmartFoxServer room: players post an answer
 * into one of twenty shared slots, vote for another player's answer, chat, and trigger picture
 * reactions. The room variable TheClock drives the round. Update calls FetchRoomVariables every
 * frame to step the title, countdown text and panels. About three times a second it also calls
 * UpdateTimerDisplay, which redraws the points list and resets the board when the clock reaches 0.
 * Answers live in Variable1..Variable20, their authors in V1Owner..V20Owner, votes in per-voter
 * variables and scores in PNTZ_ variables. Points and coins are also kept in PlayerPrefs and
 * posted to a web service by coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overrides Update, HideModals and RemoveSmartFoxListeners of BaseSceneController. Update pumps
/// SmartFox events before calling base.Update, so event handlers in this class run before the base
/// frame logic.
/// </summary>
public class GameSceneController : BaseSceneController
{


    /// <summary>
    /// Title text. FetchRoomVariables steps it through "STARTING", "ACRORAGE", blank and then the
    /// rage variable's string as the clock goes from above 119 down to 116. It is cleared when the
    /// clock reaches 1.
    /// </summary>
    public TMPro.TextMeshProUGUI MainGameAcro;

    /// <summary>
    /// Label for answer slot 1, filled from Variable1. Together with Acronym2..Acronym20 it forms
    /// the twenty slot labels. SubmitVote, AwardPoint2 and UpdatePNTZForOwner all use the same
    /// 1-based slot numbers. Each label's parent holds the slot's Button, and
    /// LoadAnswersIntoButtons shows or hides that parent object.
    /// </summary>
    public TMPro.TextMeshProUGUI output;
    public TMPro.TextMeshProUGUI Acronym2;
    public TMPro.TextMeshProUGUI Acronym3;
    public TMPro.TextMeshProUGUI Acronym4;
    public TMPro.TextMeshProUGUI Acronym5;
    public TMPro.TextMeshProUGUI Acronym6;
    public TMPro.TextMeshProUGUI Acronym7;
    public TMPro.TextMeshProUGUI Acronym8;
    public TMPro.TextMeshProUGUI Acronym9;
    public TMPro.TextMeshProUGUI Acronym10;
    public TMPro.TextMeshProUGUI Acronym11;
    public TMPro.TextMeshProUGUI Acronym12;
    public TMPro.TextMeshProUGUI Acronym13;
    public TMPro.TextMeshProUGUI Acronym14;
    public TMPro.TextMeshProUGUI Acronym15;
    public TMPro.TextMeshProUGUI Acronym16;
    public TMPro.TextMeshProUGUI Acronym17;
    public TMPro.TextMeshProUGUI Acronym18;
    public TMPro.TextMeshProUGUI Acronym19;
    public TMPro.TextMeshProUGUI Acronym20;
    /// <summary>
    /// Inspector-assigned fields that OnSubmitAnswers normalises and then passes on as trimmed
    /// strings.
    /// </summary>
    public TMPro.TMP_InputField[] answerFields;
    private System.Collections.Generic.List<TMPro.TMP_InputField> inputFields = new System.Collections.Generic.List<TMPro.TMP_InputField>();
    /// <summary>
    /// Shows "Players: N", where UpdateVoteCount sets N to the number of PNTZ_ room variables.
    /// </summary>
    public TMPro.TextMeshProUGUI PointsTracker;
    /// <summary>
    /// Receives the HighScore room variable as a string, prefixed with "HIGH SCORE: ".
    /// </summary>
    public TMPro.TextMeshProUGUI HighScoreBetter;

    /// <summary>
    /// Target of DisplayAllPNTZPoints, with one line per player whose points are above zero. If
    /// this field is unassigned, that method logs an error and stops.
    /// </summary>
    public TMPro.TextMeshProUGUI AcroPoints;
    /// <summary>
    /// Answer input read by SaveRoomVariables. It is cleared at clock 117, after a submission, and
    /// in both StartNextRound and ResetGameRound.
    /// </summary>
    public TMPro.TMP_InputField myAnswer;
    /// <summary>
    /// Chat input. The Enter key, its onSubmit event and sendButton all route to SendChatMessage.
    /// </summary>
    public TMPro.TMP_InputField NewChat;
    /// <summary>
    /// Legacy UI Text that UpdateVoteTracking fills with one "name: N votes" line per voted-for
    /// player.
    /// </summary>
    public UnityEngine.UI.Text VotedList;
    /// <summary>
    /// Chat log that OnPublicMessage and PrintSystemMessage append to. This class never trims or
    /// clears it.
    /// </summary>
    public TMPro.TextMeshProUGUI chatTextArea;
    public TMPro.TextMeshProUGUI MyPoints;

    public LeavePanel leavePanel;
    /// <summary>
    /// Scrolled to the bottom (verticalNormalizedPosition 0) after each sent or received chat line.
    /// </summary>
    public UnityEngine.UI.ScrollRect chatScrollView;

    // Panels
    public GameObject showVotes;
    /// <summary>
    /// Voting panel. It opens at clock 22 and closes at clock 1 and after SubmitVote.
    /// StartNextRound searches its child canvases for one named "Gift Reactions".
    /// </summary>
    public GameObject votingRound;
    public GameObject showAnswers;
    /// <summary>
    /// This class only ever activates this panel: at clock 117, in ResetGameRound and in
    /// StartNextRound.
    /// </summary>
    public GameObject BringItBack;
    /// <summary>
    /// Shown after SaveRoomVariables sends an answer and hidden when the clock reaches 22.
    /// </summary>
    public GameObject Waiting4Players;
    /// <summary>
    /// Activated at clock 116 and again at clock 85.
    /// </summary>
    public GameObject LCDDisplay;
    /// <summary>
    /// The SmartFox client. Nearly every method reads sfs.LastJoinedRoom from it and returns early
    /// when it is missing.
    /// </summary>
    private Sfs2X.SmartFox sfs;
    private Sfs2X.Entities.Room currentRoom;
    public TMPro.TextMeshProUGUI TimerDisplay;
    public TMPro.TextMeshProUGUI yourCoins;
    public UnityEngine.UI.Button sendButton;
    /// <summary>
    /// Author of the answer most recently credited by UpdatePNTZForOwner. OnGiftButtonClick uses it
    /// as the reaction target, and TryPlayNextReaction uses it as the sender label.
    /// </summary>
    string lastOwnerUsername = "";
    /// <summary>
    /// Overwritten with TheClock on each UpdateTimerDisplay pass while the clock is positive.
    /// Between passes it is lowered by the frame's deltaTime.
    /// </summary>
    private float localTimer = 90f;
    // TheClock as last seen by UpdateTimerDisplay and FetchRoomVariables, so a round's end or reset runs once, not on every check while the clock holds.
    private int lastDisplayedClock = -1;
    /// <summary>
    /// Example: across frames the clock reads 2, 1, 1, 1. StartNextRound runs only on the first 1,
    /// because lastFetchedClock is 2 at that moment and 1 afterwards.
    /// </summary>
    private int lastFetchedClock = -1;
    private UnityEngine.TouchScreenKeyboard keyboard;
    private TMPro.TMP_InputField activeInputField;
    public UnityEngine.UI.Image chatReactionImage;
    public UnityEngine.Sprite lmfaoSprite;
    public UnityEngine.Sprite omfgSprite;
    private UnityEngine.Sprite omfgReaction; // omfgSprite as assigned; the other reactions load their sprites into omfgSprite
    /// <summary>
    /// Instantiated under reactionSpawnParent for each queued reaction. The root needs Image and
    /// RectTransform components. Text children named SenderLabel and ReceiverLabel are optional.
    /// </summary>
    public GameObject reactionImagePrefab;
    public Transform reactionSpawnParent;


    /// <summary>
    /// Reactions waiting to be shown, in arrival order. Only one is shown at a time.
    /// </summary>
    private System.Collections.Generic.Queue<UnityEngine.Sprite> reactionQueue = new System.Collections.Generic.Queue<UnityEngine.Sprite>();
    /// <summary>
    /// True from the moment a reaction is spawned until WaitAndPlayNext's delay ends. While true,
    /// TryPlayNextReaction leaves the queue alone.
    /// </summary>
    private bool isPlayingReaction = false;

    private float nextTimerUpdate = 0f;
    /// <summary>
    /// Throttle for the UpdateTimerDisplay block in Update: 0.333 s gives roughly three passes per
    /// second.
    /// </summary>
    private float timerUpdateRate = 0.333f;

    /// <summary>
    /// Starts at 0, so the first throttled pass with localTimer above zero refreshes the player
    /// count immediately. After that it is reset to voteUpdateCooldown and lowered by one frame's
    /// deltaTime on each throttled pass.
    /// </summary>
    private float voteUpdateTimer = 0f;
    private float voteUpdateCooldown = 2f;

    /// <summary>
    /// Reads the saved points and coins into the labels, wires chat sending, registers the SmartFox
    /// handlers and shows the room's current title. It also re-enables all twenty slot buttons.
    /// </summary>
    private void Start()
    {
        sfs = gm.GetSfsClient();
        omfgReaction = omfgSprite;

        if (sendButton != null)
        {
            sendButton.onClick.AddListener(SendChatMessage);
        }
        if (NewChat != null)
        {
            NewChat.characterValidation = TMPro.TMP_InputField.CharacterValidation.None; // Allow emojis and all characters
            // Pressing Enter in the field also triggers the Return check in Update. Whichever call
            // runs second finds the field already cleared and stops at SendChatMessage's empty
            // check, so the message goes out once.
            NewChat.onSubmit.AddListener((string value) => { SendChatMessage(); });
        }

        // Listen for SmartFoxServer events
        if (sfs != null && sfs.IsConnected)
        {
            sfs.AddEventListener(Sfs2X.Core.SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            sfs.AddEventListener(Sfs2X.Core.SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        }
        // Registers chat, join, leave and room-variable handlers. RemoveSmartFoxListeners removes
        // the same four.
        AddSmartFoxListeners();

        // From here on Start reads the joined room and its variables directly, so it expects a
        // room to have been joined before this scene opens.
        Sfs2X.Entities.Room room = sfs.LastJoinedRoom;


        // PlayerPrefs keys "Points" and "Coins" default to 0 when they have never been written.
        int savedPoints = PlayerPrefs.GetInt("Points", 0);
        MyPoints.text = $"Points: {savedPoints}";

        int savedCoins = PlayerPrefs.GetInt("Coins", 0);
        yourCoins.text = $"YOUR COINS\n{savedCoins}";


        // Shows the rage string immediately. FetchRoomVariables later replaces the title according
        // to the clock value.
        string acronym = room.GetVariable("rage")?.GetStringValue();
        MainGameAcro.text = acronym; 


        TMPro.TMP_Text[] acronyms = { output, Acronym2, Acronym3, Acronym4, Acronym5,
                          Acronym6, Acronym7, Acronym8, Acronym9, Acronym10,
                          Acronym11, Acronym12, Acronym13, Acronym14, Acronym15,
                          Acronym16, Acronym17, Acronym18, Acronym19, Acronym20
                    };

        foreach (TMPro.TMP_Text acr in acronyms)
        {
            // Each label's parent must carry a Button, or the next line throws on a null
            // reference.
            Button button = acr.transform.parent.GetComponent<UnityEngine.UI.Button>();
            button.interactable = true;
        }

    }
    protected override void Update()
    {
        // Dispatches SmartFox events queued since the last frame, so the handlers registered in
        // Start run here on the main thread.
        sfs?.ProcessEvents();

        base.Update();

        // Check if the Enter key is pressed (Works on both PC and Mobile)
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            SendChatMessage();
        }

        if (Time.time >= nextTimerUpdate)
        {
            // Schedules the next pass from the current time, so a slow frame delays later passes
            // instead of bunching them.
            nextTimerUpdate = Time.time + timerUpdateRate;

            UpdateTimerDisplay();

            // localTimer was just set from TheClock inside UpdateTimerDisplay. While it is
            // positive, the player-count refresh below keeps running.
            if (localTimer > 0)
            {
                localTimer -= Time.deltaTime; // Simulate running timer locally    

                // Update Vote Count Every 2 Seconds Instead of Every Frame
                voteUpdateTimer -= Time.deltaTime;
                // When the countdown reaches zero, the count is refreshed and the countdown
                // restarts at voteUpdateCooldown, which is 2.
                if (voteUpdateTimer <= 0)
                {
                    UpdateVoteCount();
                    voteUpdateTimer = voteUpdateCooldown;
                }
            }

            if (localTimer == 46f)
            {
                Waiting4Players.SetActive(false);
            }
            if (localTimer == 45f)
            {
                Waiting4Players.SetActive(false);
                votingRound.SetActive(true);
            }
        }
        // Runs every frame, outside the throttle. This is where most clock-driven UI changes and
        // the round rollover happen.
        FetchRoomVariables();
    }

    /// <summary>
    /// Spends one locally stored coin and then sends the normal gift reaction. With fewer than one
    /// coin nothing happens.
    /// </summary>
    public void OnPaidGiftButtonClick()
    {
        int currentCoins = PlayerPrefs.GetInt("Coins", 0);

        if (currentCoins < 1)
        {
            Debug.LogWarning("\u274C Not enough coins to send gift.");
            return;
        }

        // The coin is deducted and saved before OnGiftButtonClick runs. If that method returns
        // early because no owner is stored yet, the coin stays spent.
        currentCoins -= 1;

        PlayerPrefs.SetInt("Coins", currentCoins);
        PlayerPrefs.Save();

        // Update UI
        yourCoins.text = $"YOUR COINS\n{currentCoins}";

        Debug.Log($"\uD83D\uDCB0 Paid gift sent. Remaining coins: {currentCoins}");



        // Send updated coin count to webserver
        string username = PlayerPrefs.GetString("Username", "");
        // The server is told the new absolute total, not a change. Without a saved username only
        // the local value changes.
        if (!string.IsNullOrEmpty(username))
        {
            StartCoroutine(SendCoinUpdateToServer(username, currentCoins));
        }

        // Posts the "reacted to ..." chat line for lastOwnerUsername.
        OnGiftButtonClick(); // Continue with normal social gift
    }


    /// <summary>
    /// Ends editing on every answer field, reads their trimmed texts, logs them through
    /// ProcessAnswers and returns focus to chat.
    /// </summary>
    public void OnSubmitAnswers()
    {
        foreach (TMPro.TMP_InputField field in answerFields)
        {
            if (field == null) continue;

            // Deactivate first to ensure onEndEdit triggers properly
            field.DeactivateInputField();

            // Force refresh by marking text as "modified"
            field.ActivateInputField();
            field.text += " "; // Adding a space, then trimming to clean up
            // Net effect on the stored text is only the loss of trailing whitespace. Example: "cat
            // " becomes "cat   " and then "cat".
            field.text = field.text.TrimEnd();
        }

        // Get the updated text after processing
        string[] answers = System.Array.ConvertAll(answerFields, field => field.text.Trim());

        // ProcessAnswers only writes each answer to the log; nothing is sent to the server here.
        ProcessAnswers(answers);
        // Moves keyboard focus back to the chat field on the next frame.
        StartCoroutine(ReFocusChat());
    }

    /// <summary>
    /// Logs answers with 1-based numbers, so answers[0] appears as "Answer 1".
    /// </summary>
    private void ProcessAnswers(string[] answers)
    {
        for (int i = 0; i < answers.Length; i++)
        {
            Debug.Log($"Answer {i + 1}: {answers[i]}");
        }
    }


    /// <summary>
    /// Entry point for chat-triggered reactions. Queuing means a burst of keywords plays one image
    /// after another instead of stacking them.
    /// </summary>
    private void ShowReactionImage(Sprite sprite)
    {
        reactionQueue.Enqueue(sprite);
        TryPlayNextReaction();
    }

    /// <summary>
    /// Shows the oldest queued sprite if nothing is playing. Each reaction lives 2 s and the next
    /// one starts 2.2 s after it appeared. Example: three reactions arriving together appear at 0,
    /// 2.2 and 4.4 s.
    /// </summary>
    private void TryPlayNextReaction()
    {
        // Returning here while a reaction plays is what keeps reactions one at a time.
        // WaitAndPlayNext clears the flag and calls back into this method.
        if (isPlayingReaction || reactionQueue.Count == 0) return;

        isPlayingReaction = true;

        Sprite sprite = reactionQueue.Dequeue();
        GameObject reaction = Instantiate(reactionImagePrefab, reactionSpawnParent);


        // Both labels are optional; a prefab without them still shows the image.
        Transform senderLabel = reaction.transform.Find("SenderLabel");
        Transform receiverLabel = reaction.transform.Find("ReceiverLabel");

        if (senderLabel != null)
        {
            TMPro.TMP_Text senderText = senderLabel.GetComponent<TMPro.TMP_Text>();
            if (senderText != null)
                senderText.text = lastOwnerUsername;
        }

        if (receiverLabel != null)
        {
            TMPro.TMP_Text receiverText = receiverLabel.GetComponent<TMPro.TMP_Text>();
            if (receiverText != null)
                receiverText.text = sfs.MySelf.Name;
        }
        // The sender label shows lastOwnerUsername and the receiver label the local user, not the
        // chat sender of the keyword.
        reaction.SetActive(true);
        reaction.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
        RectTransform rt = reaction.GetComponent<RectTransform>();

        // Random offset of up to 90 units horizontally and 240 vertically from the parent's
        // anchor, plus a tilt of up to 15 degrees either way.
        rt.anchoredPosition = new Vector2(Random.Range(-90f, 90f), Random.Range(-240f, 240f));
        rt.localRotation = Quaternion.Euler(0f, 0f, Random.Range(-15f, 15f));

        // Destroys the instance 2 s after spawning, 0.2 s before the next queued reaction may
        // start, so two reactions never overlap.
        Destroy(reaction, 2f);

        // The 2.2 s delay is scaled game time through WaitForSeconds, so a zero timeScale would
        // hold the queue.
        StartCoroutine(WaitAndPlayNext(2.2f));
    }

    /// <summary>
    /// Releases the one-at-a-time lock after the delay and immediately tries the next queued
    /// reaction.
    /// </summary>
    private System.Collections.IEnumerator WaitAndPlayNext(float delay)
    {
        yield return new WaitForSeconds(delay);
        isPlayingReaction = false;
        TryPlayNextReaction();
    }


    /// <summary>
    /// Hides the inspector-assigned chatReactionImage object. This is separate from the prefab
    /// instances spawned by the queue.
    /// </summary>
    private void HideReactionImage()
    {
        chatReactionImage.gameObject.SetActive(false);
    }



    /// <summary>
    /// Posts the local player's answer into the first free slot of Variable1..Variable20 and
    /// records its author in the matching V&lt;n&gt;Owner. It then requests a room refresh from the
    /// server extension and shows the waiting panel. Empty answers are ignored.
    /// </summary>
    public void SaveRoomVariables()
    {

        if (sfs == null || sfs.LastJoinedRoom == null)
        {
            Debug.LogError("❌ ERROR: Not connected to SmartFoxServer or not in a room.");
            return;
        }

        Sfs2X.Entities.Room room = sfs.LastJoinedRoom;

        // Only the trimmed text is stored, so surrounding spaces never reach the room.
        string answer = myAnswer.text.Trim();
        if (string.IsNullOrEmpty(answer))
        {
            return;
        }

        // Word filter applied only in the room named exactly "General (PG)". Matching is
        // substring-based on the lowercased answer, so an answer containing a listed word
        // anywhere, even inside a longer word, is cleared and not sent.
        if (sfs.LastJoinedRoom != null && sfs.LastJoinedRoom.Name == "General (PG)")
        {
            string[] bannedWords = { "shit", "fuck", "cunt", "bitch", "ass", "asshole", "nigger", "chink", "spick", "fag", "dyke", "dick", "pussy", "penis", "vagina", "boobs", "tits" };
            foreach (string banned in bannedWords)
            {
                if (answer.ToLower().Contains(banned))
                {
                    Debug.LogWarning("⚠️ Answer contains banned word and will be ignored.");
                    myAnswer.text = "";
                    return;
                }
            }
        }


        List<Sfs2X.Entities.Variables.RoomVariable> roomVariables = new List<Sfs2X.Entities.Variables.RoomVariable>();


        // Predefined list of acronym variables
        string[] variableNames = {
        "Variable1", "Variable2", "Variable3", "Variable4", "Variable5", "Variable6", "Variable7", "Variable8", "Variable9", "Variable10",
        "Variable11", "Variable12", "Variable13", "Variable14", "Variable15", "Variable16", "Variable17", "Variable18", "Variable19", "Variable20"
    };

        // Slots are scanned in order 1 to 20. A slot counts as free when the variable is absent or
        // holds null, which is how StartNextRound clears slots. Example: if Variable1 and
        // Variable2 hold answers and Variable3 is null, the answer goes to Variable3.
        string selectedVariableName = null;
        foreach (string varName in variableNames)
        {
            if (!room.ContainsVariable(varName) || room.GetVariable(varName).IsNull())
            {
                selectedVariableName = varName;
                break; // Found an empty slot, stop searching
            }
        }

        // If all slots are full, notify the player and stop execution
        if (selectedVariableName == null)
        {
            // With all twenty slots taken, the answer is dropped: the field ends up empty and the
            // voting panel opens.
            myAnswer.text = "All slots are full";
            votingRound.SetActive(true);
            myAnswer.text = "";

            return;
        }

        string username = sfs.MySelf.Name;
        string ownerVariableName = selectedVariableName + "Owner";
        ownerVariableName = ownerVariableName.Replace("ariable", ""); // "Variable1Owner" → "V1Owner"

        // The owner is sent in its own request ahead of the answer request, so an answer is never
        // stored before its owner.
        sfs.Send(new Sfs2X.Requests.SetRoomVariablesRequest(new List<Sfs2X.Entities.Variables.RoomVariable>
        {
            new Sfs2X.Entities.Variables.SFSRoomVariable(ownerVariableName, username)
        }));


        // Save player's answer
        roomVariables.Add(new Sfs2X.Entities.Variables.SFSRoomVariable(selectedVariableName, answer));

        // The answer goes out as a separate SetRoomVariablesRequest holding just this slot.
        sfs.Send(new Sfs2X.Requests.SetRoomVariablesRequest(roomVariables));


        // Calls the server extension "GetRoomVariables" for this room with an empty parameter
        // object. This class registers no extension-response handler, so any reply is not read
        // here.
        sfs.Send(new Sfs2X.Requests.ExtensionRequest("GetRoomVariables", new Sfs2X.Entities.Data.SFSObject(), room));
        myAnswer.text = "";

        // Shows the waiting panel until the clock reaches 22, where FetchRoomVariables hides it
        // and opens voting.
        Waiting4Players.SetActive(true);
        StartCoroutine(ReFocusChat());
    }


    // Sends the room's points for this player to the server and keeps the higher score locally
    public void UpdatePointsIfHigher()
    {
        if (sfs == null || sfs.LastJoinedRoom == null)
        {
            Debug.LogError("❌ SmartFox connection or room not found.");
            return;
        }

        // The PNTZ lookup uses the name saved in PlayerPrefs, not sfs.MySelf.Name, so the two must
        // match for the room variable to be found.
        string username = PlayerPrefs.GetString("Username", "");
        int currentPNTZ = PlayerPrefs.GetInt("Points", 0);

        if (string.IsNullOrEmpty(username))
        {
            Debug.LogWarning("❌ Username not found in PlayerPrefs.");
            return;
        }

        // Step 1: Grab server-side PNTZ_<username>
        Sfs2X.Entities.Variables.RoomVariable pntzVar = sfs.LastJoinedRoom.GetVariable("PNTZ_" + username);
        // Returns without touching anything if this player has no PNTZ_ variable in the room yet.
        if (pntzVar == null)
        {
            Debug.LogWarning($"❌ No room variable found for PNTZ_{username}.");
            return;
        }

        // Example: with 40 saved locally and PNTZ at 55, the first branch posts 55 and stores 55.
        // With 60 saved and PNTZ at 55, the second branch runs TallyPoints, which posts newPoints
        // 60 and score 55.
        int serverPntz = pntzVar.GetIntValue();
        Debug.Log($"🧪 Points check: PNTZ_{username} = {serverPntz} | HighScore = {currentPNTZ}");

        // Step 2: If server PNTZ is higher, update server + local
        if (serverPntz > currentPNTZ)
        {
            Debug.Log($"🔼 New high score! Updating from {currentPNTZ} to {serverPntz}");

            // The upload starts before the local save, but the save does not wait for it, so a
            // failed upload still leaves the higher value stored locally.
            StartCoroutine(SendPointsUpdate(username, serverPntz));

            PlayerPrefs.SetInt("Points", serverPntz);
            PlayerPrefs.Save();
        }

        // The two conditions are complementary, so exactly one of the two requests is started on
        // each call.
        if (serverPntz <= currentPNTZ)
        {
            Debug.Log($"🔼 Not a new high score - testing tally points here {currentPNTZ} to {serverPntz}");


            StartCoroutine(TallyPoints(username, serverPntz));
        }

    }


    /// Send POints 
    private IEnumerator SendPointsUpdate(string username, int acroPoints)
    {
        string url = "https://scores.example/auth/update_points.php";

        // Both newPoints and score carry the same value here. TallyPoints differs by sending the
        // stored local points as newPoints.
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("newPoints", acroPoints);
        form.AddField("score", acroPoints);

        using (UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Post(url, form))
        {
            // A failed request is only logged: there is no retry, and the PlayerPrefs value
            // already written is kept.
            yield return request.SendWebRequest();

            if (request.result != UnityEngine.Networking.UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Points update failed: " + request.error);
            }
        }
    }


    /// Tally Points here 
    private IEnumerator TallyPoints(string username, int acroPoints)
    {
        string url = "https://scores.example/auth/update_points.php";
        // Form fields are username, newPoints (read from PlayerPrefs when the coroutine starts)
        // and score (the value passed in).
        WWWForm form = new WWWForm();
        form.AddField("username", username);

        int currentPoints = PlayerPrefs.GetInt("Points", 0);
        form.AddField("newPoints", currentPoints);

        form.AddField("score", acroPoints);

        using (UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();

            if (request.result != UnityEngine.Networking.UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Points update failed: " + request.error);
            }
        }
    }



    /// <summary>
    /// Posts the absolute coin total for the given username. Callers pass the total after their own
    /// change, not the amount added or spent.
    /// </summary>
    private IEnumerator SendCoinUpdateToServer(string username, int newCoins)
    {
        string url = "https://scores.example/auth/update_coins.php";

        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("newCoins", newCoins);

        using (UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();

            if (request.result != UnityEngine.Networking.UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Coin update failed: " + request.error);
            }
        }
    }

    /// <summary>
    /// Fetches the server's score for username and compares it with localScore. The username is
    /// URL-escaped because it is placed in the query string.
    /// </summary>
    private IEnumerator CheckAndUpdatePoints(string username, int localScore)
    {
        string url = "https://scores.example/auth/get_points.php?username=" + UnityEngine.Networking.UnityWebRequest.EscapeURL(username);

        UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Get(url);
        yield return request.SendWebRequest();

        if (request.result != UnityEngine.Networking.UnityWebRequest.Result.Success)
        {
            Debug.LogError("❌ Error fetching current points: " + request.error);
            yield break;
        }
        else
        {
           
            // On a successful fetch, TallyPoints is started here before the body is parsed. When
            // the local score is not higher, a second TallyPoints is started below.
            StartCoroutine(TallyPoints(username, localScore));
        }
       


        // Response should return a single number like "85"
        if (int.TryParse(request.downloadHandler.text, out int serverScore))
        {
            Debug.Log($"📊 Server Score: {serverScore} | Local Score: {localScore}");

            // Example: with a response body of "85", localScore 90 posts 90 through
            // SendPointsUpdate, while localScore 85 or less goes to TallyPoints. A body that does
            // not parse as an integer only logs an error.
            if (localScore > serverScore)
            {
                Debug.Log("🔼 Local score is higher. Updating server...");
                StartCoroutine(SendPointsUpdate(username, localScore)); // now updates only if local is higher
            }
            else
            {
                Debug.Log("⏹️ Local score is not higher. No update sent.");
                StartCoroutine(TallyPoints(username, localScore));
            }
        }
        else
        {
            Debug.LogError("❌ Failed to parse server response: " + request.downloadHandler.text);
        }
    }



    // Secret button location gets 10 coins
    public void SecretAdd10Coins()
    {
        // Adds exactly 10 coins, saves, and posts the new total. A missing saved username falls
        // back to "UnknownUser" and is still posted. The coin label is not refreshed here.
        string username = PlayerPrefs.GetString("Username", "UnknownUser");

        int currentCoins = PlayerPrefs.GetInt("Coins", 0);
        int newCoins = currentCoins + 10;

        PlayerPrefs.SetInt("Coins", newCoins);
        PlayerPrefs.Save();



        Debug.Log("💰 Secret coins added. New total: " + newCoins);
        StartCoroutine(SendCoinUpdateToServer(username, newCoins));
    }




    // vary how many coins can be added
    public void SecretAddCoins(int amount)
    {
        // Adds any amount to the stored coins. A negative amount subtracts, with nothing stopping
        // the total below zero.
        string username = PlayerPrefs.GetString("Username", "UnknownUser");

        int currentCoins = PlayerPrefs.GetInt("Coins", 0);
        int newCoins = currentCoins + amount;

        // PlayerPrefs.Save is not called here, so the new value reaches disk only when Unity next
        // saves prefs, for example on application quit.
        PlayerPrefs.SetInt("Coins", newCoins);
        Debug.Log($"🔧 Secret coin add: {currentCoins} ➕ {amount} = {newCoins}");

        yourCoins.text = $"YOUR COINS\n{newCoins}";
        StartCoroutine(SendCoinUpdateToServer(username, newCoins));
    }

    /// <summary>
    /// Posts a fixed total of 999 coins to the server for the saved username. Local PlayerPrefs and
    /// the coin label are left unchanged.
    /// </summary>
    public void Force999CoinsTest()
    {
        string username = PlayerPrefs.GetString("Username", "UnknownUser");
        int overrideCoins = 999;

        Debug.Log($"🚨 FORCE COIN TEST: Sending {overrideCoins} coins for {username}");
        StartCoroutine(SendCoinUpdateToServer(username, overrideCoins));
    }


    /// <summary>
    /// Called for every room-variable change. The event's room is checked for null, but
    /// LoadAnswersIntoButtons reads sfs.LastJoinedRoom instead.
    /// </summary>
    private void OnRoomVariablesUpdate(Sfs2X.Core.BaseEvent evt)
    {
        Sfs2X.Entities.Room room = (Sfs2X.Entities.Room)evt.Params["room"];

        if (room == null)
        {
            Debug.LogError("❌ ERROR: No room found in OnRoomVariablesUpdate!");
            return;
        }

        // Load fresh answers when SmartFoxServer updates
        LoadAnswersIntoButtons();
    }




    /// <summary>
    /// Posts an italic chat line naming lastOwnerUsername in possessive form. Without a stored
    /// owner it only logs a warning.
    /// </summary>
    public void OnGiftButtonClick()
    {
        if (string.IsNullOrEmpty(lastOwnerUsername))
        {
            Debug.LogWarning("⚠️ No owner stored for this round yet.");
            return;
        }

        string senderName = sfs.MySelf.Name;

        // Grammar fix
        string displayName = lastOwnerUsername;
        // Case-insensitive check of the last letter. Example: "Ghosts" becomes "Ghosts'" and "Ace"
        // becomes "Ace's".
        bool endsWithS = lastOwnerUsername.EndsWith("s", System.StringComparison.OrdinalIgnoreCase);
        if (endsWithS)
            displayName += "'";
        else
            displayName += "'s";

        // The <i> tags are sent as part of the message text, and OnPublicMessage appends messages
        // unescaped, so they render as italic in the chat log.
        string reaction = "<i>reacted to " + displayName + " answer</i>";

        SendPresetChatMessage(reaction);
    }


    /// <summary>
    /// Credits one point to the author of slot ownerIndex and shows the gift canvas. It returns
    /// silently when the slot has no owner.
    /// </summary>
    public void UpdatePNTZForOwner(int ownerIndex)
    {

        if (sfs == null || !sfs.IsConnected || sfs.LastJoinedRoom == null)
        {
            Debug.LogError("❌ Not connected or no active room!");
            return;
        }

        Sfs2X.Entities.Room room = sfs.LastJoinedRoom;
        string ownerVarName = $"V{ownerIndex}Owner";

        Sfs2X.Entities.Variables.RoomVariable ownerVar = room.GetVariable(ownerVarName);
        if (ownerVar == null || string.IsNullOrEmpty(ownerVar.GetStringValue()))
        {
            return;
        }

        string ownerName = ownerVar.GetStringValue();
        string pntzVarName = $"PNTZ_{ownerName}";
        // Stored before the PNTZ lookup, so the gift target updates even if the points variable is
        // missing and the method returns below.
        lastOwnerUsername = ownerName; // 🔥 store for gift button use
        Sfs2X.Entities.Variables.RoomVariable pntzVar = room.GetVariable(pntzVarName);
        if (pntzVar == null)
        {
            Debug.LogError($"⚠️ '{pntzVarName}' does not exist!");
            return;
        }

        // Reads the current value and writes it back plus one. Example: if slot 3's owner is "Ace"
        // and PNTZ_Ace is 4, the request sets PNTZ_Ace to 5.
        int updatedPoints = pntzVar.GetIntValue() + 1;
        Sfs2X.Entities.Variables.SFSRoomVariable newPNTZVar = new Sfs2X.Entities.Variables.SFSRoomVariable(pntzVarName, updatedPoints);


        sfs.Send(new Sfs2X.Requests.SetRoomVariablesRequest(new List<Sfs2X.Entities.Variables.RoomVariable> { newPNTZVar }));

        // The search includes inactive canvases, so the gift canvas can be found while hidden.
        // Only the first canvas with that name is considered.
        Canvas[] allCanvases = GameObject.FindObjectsOfType<Canvas>(true);
        foreach (Canvas canvas in allCanvases)
        {
            if (canvas.name == "Gift Reactions")
            {
                // A PreferredMode of "child" keeps the canvas hidden. Any other value, including
                // none saved, shows it.
                if (PlayerPrefs.GetString("PreferredMode", "") != "child")
                {
                    canvas.gameObject.SetActive(true);
                }

                break;
            }
        }

    }



    /// <summary>
    /// Records the local player's vote for the answer in slot choice (1 to 20) as a per-voter room
    /// variable holding the author's name. It then closes the voting panel.
    /// </summary>
    public void SubmitVote(int choice)
    {
        if (sfs == null || sfs.LastJoinedRoom == null)
        {
            Debug.LogError("❌ ERROR: Not connected to SmartFoxServer or not in a room.");
            return;
        }

        Sfs2X.Entities.Room room = sfs.LastJoinedRoom;
        string voter = sfs.MySelf.Name; // Get the player's username
        // One variable per voter, so voting again overwrites that player's previous choice.
        string votedVariable = "VOTED_" + voter; // Unique vote tracking per user

        // Get the correct acronym based on choice
        string acronym = "";

        // Maps the 1-based choice to its slot label. Any value outside 1 to 20 logs an error and
        // records nothing.
        switch (choice)
        {
            case 1:
                acronym = output.text;
                break;
            case 2:
                acronym = Acronym2.text;
                break;
            case 3:
                acronym = Acronym3.text;
                break;
            case 4:
                acronym = Acronym4.text;
                break;
            case 5:
                acronym = Acronym5.text;
                break;
            case 6:
                acronym = Acronym6.text;
                break;
            case 7:
                acronym = Acronym7.text;
                break;
            case 8:
                acronym = Acronym8.text;
                break;
            case 9:
                acronym = Acronym9.text;
                break;
            case 10:
                acronym = Acronym10.text;
                break;
            case 11:
                acronym = Acronym11.text;
                break;
            case 12:
                acronym = Acronym12.text;
                break;
            case 13:
                acronym = Acronym13.text;
                break;
            case 14:
                acronym = Acronym14.text;
                break;
            case 15:
                acronym = Acronym15.text;
                break;
            case 16:
                acronym = Acronym16.text;
                break;
            case 17:
                acronym = Acronym17.text;
                break;
            case 18:
                acronym = Acronym18.text;
                break;
            case 19:
                acronym = Acronym19.text;
                break;
            case 20:
                acronym = Acronym20.text;
                break;
            default:
                Debug.LogError($"❌ ERROR: Invalid vote choice {choice}");
                return;
        }





        // Empty slots and slots still showing the placeholder text cannot be voted for.
        if (string.IsNullOrEmpty(acronym) || acronym.Contains("Waiting for answer"))
        {
            return;
        }


        // The author comes from V<choice>Owner, the name SaveRoomVariables writes beside each
        // answer.
        string ownerName = room.GetVariable($"V{choice}Owner")?.GetStringValue();

        // **Without an owner the vote cannot be recorded**
        if (string.IsNullOrEmpty(ownerName))
        {
            Debug.LogWarning("⚠️ Cannot vote for an answer with no author.");
            return;
        }


        // **Proceed with vote submission**
        List<Sfs2X.Entities.Variables.RoomVariable> roomVariables = new List<Sfs2X.Entities.Variables.RoomVariable>();


        // Send vote to SmartFoxServer
        roomVariables.Add(new Sfs2X.Entities.Variables.SFSRoomVariable(votedVariable, ownerName));

        // **Update room variables**
        sfs.Send(new Sfs2X.Requests.SetRoomVariablesRequest(roomVariables));

        // The panel is closed right after sending, without waiting for the server to confirm.
        votingRound.SetActive(false);
    }

    /// <summary>
    /// Sets the room variable PAUSE to 30 in one request. It expects sfs to have been set in Start.
    /// </summary>
    public void Pause30()
    {
        sfs.Send(new Sfs2X.Requests.SetRoomVariablesRequest(new List<Sfs2X.Entities.Variables.RoomVariable>
    {
        new Sfs2X.Entities.Variables.SFSRoomVariable("PAUSE", 30)
    }));
    }


    /// <summary>
    /// Copies Variable1..Variable20 from the room into the twenty slot labels, then shows the rows
    /// for slots 2 to 20 only when they hold an answer. Slot 1's row is never hidden here.
    /// </summary>
    private void LoadAnswersIntoButtons()
    {
        if (sfs == null || sfs.LastJoinedRoom == null)
        {
            Debug.LogError("❌ ERROR: SmartFoxServer connection or room is null.");
            return;
        }

        Sfs2X.Entities.Room room = sfs.LastJoinedRoom;

        // **Define the Acronym Variable Names**
        string[] variableNames = {
            "Variable1", "Variable2", "Variable3", "Variable4", "Variable5",
            "Variable6", "Variable7", "Variable8", "Variable9", "Variable10",
            "Variable11", "Variable12", "Variable13", "Variable14", "Variable15",
            "Variable16", "Variable17", "Variable18", "Variable19", "Variable20"
        };

        // **Define the Corresponding UI Elements**
        TMPro.TextMeshProUGUI[] textFields = {
            output, Acronym2, Acronym3, Acronym4, Acronym5,
            Acronym6, Acronym7, Acronym8, Acronym9, Acronym10,
            Acronym11, Acronym12, Acronym13, Acronym14, Acronym15,
            Acronym16, Acronym17, Acronym18, Acronym19, Acronym20
        };

        // **Loop Through Each Acronym Variable & Update UI**
        for (int i = 0; i < variableNames.Length; i++)
        {
            // Slots whose variable is absent keep whatever text their label already has.
            if (room.ContainsVariable(variableNames[i]))
            {
                // A variable holding null is shown as the literal text "NULL", so its row stays
                // visible. An empty string shows the placeholder instead. Example: "" becomes
                // "Waiting for answer..." and the row is hidden below.
                string answer = room.GetVariable(variableNames[i]).IsNull() ? "NULL" : room.GetVariable(variableNames[i])?.GetStringValue();
                textFields[i].text = !string.IsNullOrEmpty(answer) ? answer : "Waiting for answer...";

            }
        }



        // The same text comparison decides visibility for each of slots 2 to 20, so the
        // placeholder string must match the one written above exactly.
        if (Acronym2.text == "Waiting for answer...")
        {

            Acronym2.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym2.transform.parent.gameObject.SetActive(true);
        }

        if (Acronym3.text == "Waiting for answer...")
        {

            Acronym3.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym3.transform.parent.gameObject.SetActive(true);
        }



        if (Acronym4.text == "Waiting for answer...")
        {

            Acronym4.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym4.transform.parent.gameObject.SetActive(true);

        }

        if (Acronym5.text == "Waiting for answer...")
        {

            Acronym5.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym5.transform.parent.gameObject.SetActive(true);
        }


        if (Acronym6.text == "Waiting for answer...")
        {

            Acronym6.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym6.transform.parent.gameObject.SetActive(true);
        }
        if (Acronym7.text == "Waiting for answer...")
        {

            Acronym7.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym7.transform.parent.gameObject.SetActive(true);
        }

        if (Acronym8.text == "Waiting for answer...")
        {

            Acronym8.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym8.transform.parent.gameObject.SetActive(true);
        }

        if (Acronym9.text == "Waiting for answer...")
        {

            Acronym9.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym9.transform.parent.gameObject.SetActive(true);
        }


        if (Acronym10.text == "Waiting for answer...")
        {

            Acronym10.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym10.transform.parent.gameObject.SetActive(true);
        }


        if (Acronym11.text == "Waiting for answer...")
        {

            Acronym11.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym11.transform.parent.gameObject.SetActive(true);
        }



        if (Acronym12.text == "Waiting for answer...")
        {

            Acronym12.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym12.transform.parent.gameObject.SetActive(true);
        }
        if (Acronym13.text == "Waiting for answer...")
        {

            Acronym13.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym13.transform.parent.gameObject.SetActive(true);
        }

        if (Acronym14.text == "Waiting for answer...")
        {

            Acronym14.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym14.transform.parent.gameObject.SetActive(true);
        }

        if (Acronym15.text == "Waiting for answer...")
        {

            Acronym15.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym15.transform.parent.gameObject.SetActive(true);
        }


        if (Acronym16.text == "Waiting for answer...")
        {

            Acronym16.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym16.transform.parent.gameObject.SetActive(true);
        }


        if (Acronym17.text == "Waiting for answer...")
        {

            Acronym17.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym17.transform.parent.gameObject.SetActive(true);
        }



        if (Acronym18.text == "Waiting for answer...")
        {

            Acronym18.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym18.transform.parent.gameObject.SetActive(true);
        }
        if (Acronym19.text == "Waiting for answer...")
        {

            Acronym19.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym19.transform.parent.gameObject.SetActive(true);
        }

        if (Acronym20.text == "Waiting for answer...")
        {

            Acronym20.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            Acronym20.transform.parent.gameObject.SetActive(true);
        }

    }


    /// <summary>
    /// Leaves the current room if there is one, then always loads the Lobby scene after a short
    /// delay.
    /// </summary>
    public void OnLeaveButtonClick()
    {


        // Uses the client held by GlobalManager.Instance, not this class's sfs field.
        var sfs = GlobalManager.Instance?.sfs;
        if (sfs != null && sfs.LastJoinedRoom != null)
        {
            Debug.Log("🚪 Leaving SmartFox room: " + sfs.LastJoinedRoom.Name);
            sfs.Send(new Sfs2X.Requests.LeaveRoomRequest(sfs.LastJoinedRoom));
        }
        else
        {
            Debug.LogWarning("⚠️ No active room to leave.");
        }



        // The scene load runs whether or not a leave request was sent.
        StartCoroutine(LoadLobbyAfterDelay());
    }


    /// <summary>
    /// Waits 0.3 s of scaled time before loading "Lobby".
    /// </summary>
    private System.Collections.IEnumerator LoadLobbyAfterDelay()
    {
        yield return new WaitForSeconds(0.3f); // Optional delay for animations
        UnityEngine.SceneManagement.SceneManager.LoadScene("Lobby");
    }

    /// <summary>
    /// Throttled from Update. It redraws the points list, copies a positive TheClock into
    /// localTimer, and resets the board once each time the clock changes to 0.
    /// </summary>
    private void UpdateTimerDisplay()
    {
        if (sfs == null || sfs.LastJoinedRoom == null) return;

        // Points are redrawn on every throttled pass, so the list tracks PNTZ changes at about
        // three updates per second.
        DisplayAllPNTZPoints();

        Sfs2X.Entities.Variables.RoomVariable timerVariable = sfs.LastJoinedRoom.GetVariable("TheClock");
        if (timerVariable != null)
        {
            int roomTimer = timerVariable.GetIntValue(); // Get the server clock value

            if (roomTimer == 90)
                localTimer = 90;
            if (roomTimer == 120)
                localTimer = 120;

            // Any positive clock is copied, so the specific 90 and 120 cases above end with the
            // same result.
            if (roomTimer > 0)
            {
                localTimer = roomTimer;
            }
            // Example: readings of 3, 0, 0 run ResetGameRound on the first 0 only. Because
            // lastDisplayedClock starts at -1, a clock already at 0 on the first reading also
            // triggers one reset.
            if (roomTimer == 0 && lastDisplayedClock != 0)
            {
                ResetGameRound();
                BringItBack.SetActive(true);
            }
            lastDisplayedClock = roomTimer;
        }
    }


    /// <summary>
    /// Clears all twenty answer slots and their owners in the room, resets the labels and panels,
    /// and settles this player's score. It then asks the server extension for the clock and
    /// re-reads the room one second later.
    /// </summary>
    private void StartNextRound()
    {
        if (sfs == null || sfs.LastJoinedRoom == null)
        {
            Debug.LogError("❌ ERROR: SmartFoxServer connection or room is null.");
            return;
        }

        Sfs2X.Entities.Room room = sfs.LastJoinedRoom;

        // Define a list of acronym variables to reset
        List<Sfs2X.Entities.Variables.RoomVariable> roomVariables = new List<Sfs2X.Entities.Variables.RoomVariable>
        {
            new Sfs2X.Entities.Variables.SFSRoomVariable("V1Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V2Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V3Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V4Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V5Owner", null),

            new Sfs2X.Entities.Variables.SFSRoomVariable("V6Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V7Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V8Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V9Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V10Owner", null),

            new Sfs2X.Entities.Variables.SFSRoomVariable("V11Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V12Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V13Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V14Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V15Owner", null),

            new Sfs2X.Entities.Variables.SFSRoomVariable("V16Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V17Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V18Owner", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("V19Owner", null),

            new Sfs2X.Entities.Variables.SFSRoomVariable("V20Owner", null),

            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable1", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable2", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable3", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable4", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable5", null),

            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable6", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable7", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable8", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable9", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable10", null),

            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable11", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable12", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable13", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable14", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable15", null),

            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable16", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable17", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable18", null),
            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable19", null),

            new Sfs2X.Entities.Variables.SFSRoomVariable("Variable20", null),



        };


        // Only the object named "Button1" is re-enabled here. The other slot buttons are
        // re-enabled at clock 115 in FetchRoomVariables.
        var button = GameObject.Find("Button1")?.GetComponent<UnityEngine.UI.Button>();
        if (button != null)
        {
            button.interactable = true;
        }

        // One request clears all forty variables. FetchRoomVariables calls this method on every
        // client that sees the clock at 1, so each of them sends the same reset.
        sfs.Send(new Sfs2X.Requests.SetRoomVariablesRequest(roomVariables));

        // Clear UI Text
        output.text = "Waiting for answer...";
        Acronym2.text = "Waiting for answer...";
        Acronym3.text = "Waiting for answer...";
        Acronym4.text = "Waiting for answer...";
        Acronym5.text = "Waiting for answer...";
        Acronym6.text = "Waiting for answer...";
        Acronym7.text = "Waiting for answer...";
        Acronym8.text = "Waiting for answer...";
        Acronym9.text = "Waiting for answer...";
        Acronym10.text = "Waiting for answer...";
        Acronym11.text = "Waiting for answer...";
        Acronym12.text = "Waiting for answer...";
        Acronym13.text = "Waiting for answer...";
        Acronym14.text = "Waiting for answer...";
        Acronym15.text = "Waiting for answer...";
        Acronym16.text = "Waiting for answer...";
        Acronym17.text = "Waiting for answer...";
        Acronym18.text = "Waiting for answer...";
        Acronym19.text = "Waiting for answer...";
        Acronym20.text = "Waiting for answer...";

        // The request above has only just been sent, so PNTZ values are still read from the room
        // as last synced.
        UpdatePointsIfHigher();

        // Loop through all canvases in the votingRound
        bool giftReactionsFound = false;
        // Only children of votingRound are searched, including inactive ones. The first canvas
        // named "Gift Reactions" is hidden.
        foreach (Canvas canvas in votingRound.GetComponentsInChildren<Canvas>(true))
        {
            if (canvas.name == "Gift Reactions")
            {
                canvas.gameObject.SetActive(false);
                giftReactionsFound = true;
                break;
            }
        }


        if (!giftReactionsFound) Debug.LogWarning("Gift Reactions canvas not found inside votingRound.");
        myAnswer.text = "";
        BringItBack.SetActive(true);

        // Closing voting here, together with showing BringItBack above, returns the screen to its
        // between-rounds state.
        votingRound.SetActive(false);

        // Request the latest clock time from the Java extension
        sfs.Send(new Sfs2X.Requests.ExtensionRequest("GetClockTime", new Sfs2X.Entities.Data.SFSObject(), room));

        // Ensure the new data is fetched after 1 second
        Invoke("FetchRoomVariables", 1f);
    }

    /// <summary>
    /// When any user joins, the room display is refreshed immediately instead of waiting for the
    /// next frame.
    /// </summary>
    private void OnUserEnterRoom(Sfs2X.Core.BaseEvent evt)
    {
        Sfs2X.Entities.User enteringUser = (Sfs2X.Entities.User)evt.Params["user"];
        var room = sfs?.LastJoinedRoom;
        string pointsVar = "Points_" + enteringUser.Name;

        FetchRoomVariables(); // Refresh UI
    }


    /// <summary>
    /// Counts the room's PNTZ_ variables and shows the result as the player count. Example:
    /// PNTZ_Ace and PNTZ_Kai give "Players: 2".
    /// </summary>
    private void UpdateVoteCount()
    {
        if (sfs == null || sfs.LastJoinedRoom == null)
        {
            Debug.LogError("❌ ERROR: SmartFoxServer connection or room is null.");
            return;
        }

        Sfs2X.Entities.Room room = sfs.LastJoinedRoom;
        int voteCount = 0; // Initialize counter

        // Loop through room variables to count "PNTZ_" variables
        foreach (Sfs2X.Entities.Variables.RoomVariable variable in room.GetVariables())
        {
            // StartsWith is case-sensitive, so only names beginning with exactly "PNTZ_" are
            // counted.
            if (variable.Name.StartsWith("PNTZ_"))
            {
                voteCount++; // Count each "PNTZ_" variable
            }
        }

        // Update UI to show the total number of "PNTZ_" variables found
        if (PointsTracker != null)
        {
            PointsTracker.text = $"Players: {voteCount}";
        }

        Debug.Log($"📊 [DEBUG] Updated Vote Count: {voteCount}");
    }

    /// <summary>
    /// Tallies the values of all Voted_ room variables, which are the voted-for authors, and writes
    /// one line per author to VotedList.
    /// </summary>
    private void UpdateVoteTracking()
    {
        Sfs2X.Entities.Room room = sfs?.LastJoinedRoom;


        if (room == null)
        {
            Debug.LogError("❌ ERROR: No room found in UpdateVoteTracking!");
            return;
        }

        Debug.Log("📊 [DEBUG] Updating vote tracking...");

        Dictionary<string, int> voteCounts = new Dictionary<string, int>();
        string voteSummary = "🗳️ Votes:\n";

        foreach (Sfs2X.Entities.Variables.RoomVariable variable in room.GetVariables())
        {
            // Example: Voted_Ace = "Kai" and Voted_Bo = "Kai" produce the line "Kai: 2 votes".
            // Lines follow the dictionary's enumeration order, not vote count.
            if (variable.Name.StartsWith("Voted_"))
            {
                string votedForPlayer = variable.GetStringValue();

                if (!voteCounts.ContainsKey(votedForPlayer))
                {
                    voteCounts[votedForPlayer] = 0;
                }
                voteCounts[votedForPlayer]++;
            }
        }

        // **Update Vote List**
        foreach (var vote in voteCounts)
        {
            voteSummary += $"{vote.Key}: {vote.Value} votes\n";
        }
        // The tally reads the room as last synced. When called straight after AwardPoint2, the
        // vote just sent is counted once the server's update arrives and tracking is run again.
        if (VotedList != null)
        {
            VotedList.text = voteSummary;
        }
    }


    /// <summary>
    /// Rebuilds AcroPoints from every PNTZ_ room variable, one "name points" line each with the
    /// points in bold. It is called on every throttled timer pass.
    /// </summary>
    public void DisplayAllPNTZPoints()
    {
        if (sfs == null || sfs.LastJoinedRoom == null)
        {
            Debug.LogError("❌ ERROR: Not connected or no active room!");
            return;
        }

        if (AcroPoints == null)
        {
            Debug.LogError("❌ ERROR: AcroPoints is not assigned in the Inspector!");
            return;
        }

        Sfs2X.Entities.Room room = sfs.LastJoinedRoom;
        string displayText = ""; // Store usernames + PNTZ values

        // **Loop through all room variables to find PNTZ_ variables**
        foreach (Sfs2X.Entities.Variables.RoomVariable variable in room.GetVariables())
        {
            if (variable.Name.StartsWith("PNTZ_")) // ✅ Check if variable is "PNTZ_someUsername"
            {
                // Example: PNTZ_Ace with value 3 becomes the line "Ace <b>3</b>".
                string username = variable.Name.Replace("PNTZ_", ""); // ✅ Extract username
                int points = variable.GetIntValue(); // ✅ Get PNTZ value

                // Players with zero points are left out of the list, although UpdateVoteCount
                // still counts them.
                if (points > 0)
                {
                    displayText += $"{username} <b>{points}</b>\n"; // ✅ Format display
                }

            }
        }

        AcroPoints.text = displayText; // ✅ Set the text
    }

    /// <summary>
    /// Only the leave panel counts as a modal on this screen.
    /// </summary>
    protected override void HideModals()
    {
        leavePanel.Hide();
    }

    /// <summary>
    /// Called every frame and one second after each round reset. It maps the current TheClock value
    /// onto the title, countdown text, panels and slot buttons, and starts the next round once when
    /// the clock reaches 1.
    /// </summary>
    private void FetchRoomVariables()
    {
        if (sfs == null || sfs.LastJoinedRoom == null) return;

        Sfs2X.Entities.Room room = sfs.LastJoinedRoom;

        // Check if output Variable1 exists
        if (room.ContainsVariable("Variable1"))
        {
            // Only slot 1 is refreshed here; LoadAnswersIntoButtons refreshes all twenty slots
            // when room variables change.
            string answer1 = room.GetVariable("Variable1")?.GetStringValue();
            output.text = !string.IsNullOrEmpty(answer1) ? answer1 : "Waiting for answer...";
        }

        if (room.ContainsVariable("rage"))
        {
            string acronym = room.GetVariable("rage")?.GetStringValue();
            if (!string.IsNullOrEmpty(acronym))
            {
                // Title steps by clock: above 119 "STARTING", 118 "ACRORAGE", 117 blank, 116 the
                // rage string. Other values leave the title as it is.
                int roomTimer = room.GetVariable("TheClock").GetIntValue();
                if (roomTimer > 119) // Normal round = 120
                {
                    MainGameAcro.text = "STARTING";
                }
                else if (roomTimer == 118)
                {
                    MainGameAcro.text = "ACRORAGE";
                }
                else if (roomTimer == 117)
                {
                    MainGameAcro.text = "";
                }
                else if (roomTimer == 116)
                {
                    MainGameAcro.text = acronym;
                }
            }
        }

        // **Update Timer**
        if (room.ContainsVariable("TheClock"))
        {
            int roomTimer = room.GetVariable("TheClock").GetIntValue();

            // Branches are tested top to bottom, so the exact values 117, 116, 115, 1, 22 and 85
            // take priority over the ranges below them.
            if (roomTimer > 119) // Normal round = 120
            {
                TimerDisplay.text = ""; // Sets text to empty string
            }

            else if (roomTimer == 118)
            {
                // Title is shown, timer stays as it is
            }

            else if (roomTimer == 117)
            {
                // At 117 the answer field is cleared for the coming round and the between-rounds
                // panel is shown.
                myAnswer.text = "";
                BringItBack.SetActive(true);
            }

            else if (roomTimer == 116)
            {
                TimerDisplay.text = "";
                // At 116 the display panel appears and the title switches to the round's string.
                LCDDisplay.SetActive(true);
                string acronym = room.GetVariable("rage")?.GetStringValue();
                MainGameAcro.text = acronym;
            }

            else if (roomTimer == 115)
            {
                TimerDisplay.text = "Time: 90s";
                string acronym = room.GetVariable("rage")?.GetStringValue();
                MainGameAcro.text = acronym;

                // At 115 every slot button is re-enabled and the child named "Check" under each
                // one is hidden. Each label's parent must carry a Button, or this loop throws.
                TMPro.TMP_Text[] acronyms = { output, Acronym2, Acronym3, Acronym4, Acronym5,
                          Acronym6, Acronym7, Acronym8, Acronym9, Acronym10,
                          Acronym11, Acronym12, Acronym13, Acronym14, Acronym15,
                          Acronym16, Acronym17, Acronym18, Acronym19, Acronym20
                    };

                foreach (TMPro.TMP_Text acr in acronyms)
                {
                    Button button = acr.transform.parent.GetComponent<UnityEngine.UI.Button>();
                    button.interactable = true;

                    Transform parentButton = acr.transform.parent;
                    Transform check = parentButton.Find("Check");
                    if (check != null)
                    {
                        check.gameObject.SetActive(false); // ✅ Hide just this one
                    }
                }


            }
            else if (roomTimer == 1)
            {
                TimerDisplay.text = "Time's Up!";

                votingRound.SetActive(false);
                MainGameAcro.text = "";
                // StartNextRound runs on the first frame that reads 1. Later frames at 1 find
                // lastFetchedClock already 1.
                if (lastFetchedClock != 1) StartNextRound();
            }
            else if (roomTimer == 22)
            {
                // At 22 the waiting panel closes and voting opens. TimerDisplay keeps the "Time to
                // vote!" text set at 23 until the clock reaches 21.
                Waiting4Players.SetActive(false);

                votingRound.SetActive(true);
            }
            else if (roomTimer == 85)
            {
                // Checked before the range below, so clock 85 shows "Time: 60s" and not the 61s
                // the range would give.
                string acronym = room.GetVariable("rage")?.GetStringValue();
                MainGameAcro.text = acronym;
                TimerDisplay.text = "Time: 60s";
                LCDDisplay.SetActive(true);

            }
            else if (roomTimer < 114 && roomTimer > 24)
            {
                // Counts down 24 below the clock. Example: clock 54 shows "Time: 30s" and clock 25
                // shows "Time: 1s". At 114 and 24 no branch matches, so the previous text stays.
                int timer = roomTimer - 24;
                TimerDisplay.text = $"Time: {timer}s";
            }
            else if (roomTimer == 23)
            {
                TimerDisplay.text = "Time to vote!";
            }
            else if (roomTimer < 23 && roomTimer > 0)
            {
                // Values 2 to 21 show the raw clock, for example "12s". The values 22 and 1 are
                // caught by their own branches first.
                TimerDisplay.text = $"{roomTimer}s";
            }

            // Recorded on every frame the clock exists, so the check at clock 1 compares against
            // the previous frame's value.
            lastFetchedClock = roomTimer;
        }

        if (room.ContainsVariable("HighScore"))
        {

            // The value is displayed as text, whatever type the room variable holds.
            string highscore = room.GetVariable("HighScore")?.GetStringValue();
            HighScoreBetter.text = "HIGH SCORE: " + highscore;
        }
    }


    /// <summary>
    /// Records the local player's vote for the author of slot buttonIndex (1 to 20) in a
    /// persistent, non-private room variable, then redraws the vote tally.
    /// </summary>
    public void AwardPoint2(int buttonIndex)
    {
        if (sfs == null || sfs.LastJoinedRoom == null)
        {
            Debug.LogError("❌ ERROR: SmartFoxServer connection or room is null.");
            return;
        }

        string username = sfs.MySelf.Name;
        Sfs2X.Entities.Room room = sfs.LastJoinedRoom;

        // **Determine the correct Owner Variable**
        string acronymOwner = null;
        // Out-of-range indexes log a warning and record nothing.
        if (buttonIndex >= 1 && buttonIndex <= 20)
        {
            string ownerVariable = $"V{buttonIndex}Owner";
            acronymOwner = room.GetVariable(ownerVariable)?.GetStringValue();


        }
        else
        {
            Debug.LogWarning("⚠️ Invalid button index in AwardPoint.");
            return;
        }

        // **If the variable is null or missing, handle it gracefully**
        if (string.IsNullOrEmpty(acronymOwner))
        {
            Debug.LogWarning($"⚠️ No valid answer owner found for button {buttonIndex}.");
            return;
        }


        // **Store the vote**

        Sfs2X.Entities.Variables.SFSRoomVariable votedVar = new Sfs2X.Entities.Variables.SFSRoomVariable("Voted_" + username, acronymOwner)
        {
            IsPersistent = true,
            IsPrivate = false  // Ensure visibility to all players
        };

        // **Prepare and Send Request**
        List<Sfs2X.Entities.Variables.RoomVariable> thePoints = new List<Sfs2X.Entities.Variables.RoomVariable>();
        // The variable is named "Voted_" plus the voter's name, so each player holds one vote and
        // a new vote replaces the old one.
        thePoints.Add(votedVar);

        sfs.Send(new Sfs2X.Requests.SetRoomVariablesRequest(thePoints));

        // Runs right after sending, before the server echoes the change back, so the tally may not
        // include this vote yet.
        UpdateVoteTracking();
    }


    /// <summary>
    /// Sends the chat field as a public message, then clears it and keeps focus on it. Empty text
    /// sends nothing.
    /// </summary>
    private void SendMessage()
    {
        if (!string.IsNullOrEmpty(NewChat.text))
        {
            string message = NewChat.text.Trim();

            // Send the message
            sfs.Send(new Sfs2X.Requests.PublicMessageRequest(message));

            NewChat.text = "";
            NewChat.ActivateInputField();
            NewChat.Select();
        }
    }
    /// <summary>
    /// Yielding null resumes on the next frame, after the current frame's input handling, before
    /// focus moves to the chat field.
    /// </summary>
    private System.Collections.IEnumerator ReFocusChat()
    {
        yield return null; // Wait one frame
        NewChat.Select();
        NewChat.ActivateInputField();
    }

    /// <summary>
    /// Sends text as a public chat message. It does nothing when there is no client or it is
    /// disconnected.
    /// </summary>
    public void SendPresetChatMessage(string message)
    {
        if (sfs == null || !sfs.IsConnected) return;

        sfs.Send(new Sfs2X.Requests.PublicMessageRequest(message));
    }


    /// <summary>
    /// Client-only reset used when the clock reaches 0. It restores the placeholders and clears the
    /// answer field without touching room variables, then asks for the clock and re-reads the room
    /// one second later.
    /// </summary>
    private void ResetGameRound()
    {
        Debug.Log("🔄 [DEBUG] Resetting Game Round...");

        // **Reset UI Text for New Round**
        output.text = "Waiting for answer...";
        Acronym2.text = "Waiting for answer...";
        Acronym3.text = "Waiting for answer...";
        Acronym4.text = "Waiting for answer...";
        Acronym5.text = "Waiting for answer...";
        Acronym6.text = "Waiting for answer...";
        Acronym7.text = "Waiting for answer...";
        Acronym8.text = "Waiting for answer...";
        Acronym9.text = "Waiting for answer...";
        Acronym10.text = "Waiting for answer...";
        Acronym11.text = "Waiting for answer...";
        Acronym12.text = "Waiting for answer...";
        Acronym13.text = "Waiting for answer...";
        Acronym14.text = "Waiting for answer...";
        Acronym15.text = "Waiting for answer...";
        Acronym16.text = "Waiting for answer...";
        Acronym17.text = "Waiting for answer...";
        Acronym18.text = "Waiting for answer...";
        Acronym19.text = "Waiting for answer...";
        Acronym20.text = "Waiting for answer...";







        // BringItBack is shown here as it is in StartNextRound, so both reset paths leave the same
        // panel up.
        myAnswer.text = "";
        BringItBack.SetActive(true);

        // **Request the Clock Time from SmartFoxServer**
        sfs.Send(new Sfs2X.Requests.ExtensionRequest("GetClockTime", new Sfs2X.Entities.Data.SFSObject(), sfs.LastJoinedRoom));

        // **Force UI Update After Reset**
        Invoke("FetchRoomVariables", 1f);
    }


    private void OnUserExitRoom(Sfs2X.Core.BaseEvent evt)
    {
        Sfs2X.Entities.User exitingUser = (Sfs2X.Entities.User)evt.Params["user"];
        Sfs2X.Entities.User me = sfs.MySelf;
    }
    /// <summary>
    /// Sends the trimmed chat text, clears the field and scrolls the chat to the bottom. The
    /// sender's own line is not added here; it appears when the server delivers the public message
    /// back and OnPublicMessage appends it.
    /// </summary>
    public void SendChatMessage()
    {
        if (NewChat == null)
        {
            Debug.LogError("❌ ERROR: NewChat (TMP_InputField) is not assigned in the Inspector!");
            return;
        }

        // Whitespace-only input counts as empty, so it neither sends nor clears the field.
        if (string.IsNullOrEmpty(NewChat.text.Trim()))
        {
            Debug.LogWarning("⚠️ WARNING: Message input is empty.");
            return;
        }

        string message = NewChat.text.Trim();
        Debug.Log("📩 Sending Message: " + message);

        sfs.Send(new Sfs2X.Requests.PublicMessageRequest(message));

        // Re-activating the field keeps the keyboard on it for the next message.
        NewChat.text = "";
        NewChat.ActivateInputField();

        // ✅ Force layout update to adjust height dynamically
        UnityEngine.Canvas.ForceUpdateCanvases();


        // ✅ Force ScrollView to scroll down AFTER updating layout
        chatScrollView.verticalNormalizedPosition = 0f;
    }

    /// <summary>
    /// Deletes every PlayerPrefs key, including the Points, Coins, Username and PreferredMode
    /// values read elsewhere in this class.
    /// </summary>
    public void ClearAllPlayerPrefs()
    {
        PlayerPrefs.DeleteAll(); // Clears all stored PlayerPrefs values
        PlayerPrefs.Save(); // Ensure changes persist

        Debug.Log("🧹 All PlayerPrefs have been cleared.");
    }
    /// <summary>
    /// Handles each public chat message. A message containing a reaction keyword anywhere, ignoring
    /// case, queues that reaction and is not shown as text. Keywords are tested in listed order and
    /// the first match wins. Any other message is appended to the chat log.
    /// </summary>
    private void OnPublicMessage(Sfs2X.Core.BaseEvent evt)
    {
        Sfs2X.Entities.User sender = (Sfs2X.Entities.User)evt.Params["sender"];
        string message = (string)evt.Params["message"];

        // 🔍 Check for commands
        if (message.ToLower().Contains("ar-lmfao"))
        {
            // Example: "haha ar-lmfao" queues the lmfao sprite and nothing is added to the chat
            // log.
            ShowReactionImage(lmfaoSprite);
            return;
        }
        else if (message.ToLower().Contains("ar-omfg"))
        {
            // Uses the copy taken in Start, because the branches below overwrite omfgSprite with
            // whatever sprite they load.
            ShowReactionImage(omfgReaction);
            return;
        }

        else if (message.ToLower().Contains("ar-golf"))
        {
            // Each of these branches loads its sprite from the Resources folder on every match and
            // stores it in omfgSprite before queuing it.
            omfgSprite = Resources.Load<Sprite>("Reactions/1f3cc");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-tongue"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/tongouet");
            ShowReactionImage(omfgSprite);
            return;
        }
        else if (message.ToLower().Contains("ar-smile"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/dying");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-devil"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/1f608");
            ShowReactionImage(omfgSprite);
            return;
        }
        else if (message.ToLower().Contains("ar-wow"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/wow");
            ShowReactionImage(omfgSprite);
            return;
        }




        else if (message.ToLower().Contains("ar-fancy"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/cuffs");
            ShowReactionImage(omfgSprite);
            return;
        }
        else if (message.ToLower().Contains("ar-spicy"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/spicy");
            ShowReactionImage(omfgSprite);
            return;
        }


        else if (message.ToLower().Contains("ar-creep"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/creep");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-bunny"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/bunny");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-kiss"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/kiss");
            ShowReactionImage(omfgSprite);
            return;
        }


        else if (message.ToLower().Contains("ar-poop"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/poop");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-cancel"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/cancel");
            ShowReactionImage(omfgSprite);
            return;
        }



        else if (message.ToLower().Contains("ar-cool"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/cool");
            ShowReactionImage(omfgSprite);
            return;
        }
        else if (message.ToLower().Contains("ar-eyesonyou"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/eyesonyou");
            ShowReactionImage(omfgSprite);
            return;
        }
        else if (message.ToLower().Contains("ar-nooo"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/nooo");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-angry"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/angry");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-smart"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/smart");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-tryme"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/tryme");
            ShowReactionImage(omfgSprite);
            return;
        }
        else if (message.ToLower().Contains("ar-facepalm"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/facepalm");
            ShowReactionImage(omfgSprite);
            return;
        }
        else if (message.ToLower().Contains("ar-clap"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/clap");
            ShowReactionImage(omfgSprite);
            return;
        }
        else if (message.ToLower().Contains("ar-wink"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/wink");
            ShowReactionImage(omfgSprite);
            return;
        }
        else if (message.ToLower().Contains("ar-vomit"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/vomit");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-witch"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/witch");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-redevil"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/redevil");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-clown"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/clown");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-jackass"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/jackass");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-burnout"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/burnout");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-cheeze"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/cheeze");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("ar-oldguy"))
        {
            omfgSprite = Resources.Load<Sprite>("Reactions/creeper");
            ShowReactionImage(omfgSprite);
            return;
        }

        else if (message.ToLower().Contains("kootenay"))
        {
            // The last keyword reuses the lmfao sprite.
            ShowReactionImage(lmfaoSprite);
            return;
        }



        // Display the message in chat
        Debug.Log("Received Message: " + message);

        // The sender name is wrapped in bold and colour tags, and the message is inserted
        // unescaped, so rich-text tags inside a message render.
        chatTextArea.text += "<color=#ffcc00><b>" + sender.Name + ":</b></color> " + message + "\n";

        // Forcing the canvas update and an immediate layout rebuild makes the content height
        // include the new line before the scroll position is set to the bottom.
        UnityEngine.Canvas.ForceUpdateCanvases();
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(chatScrollView.content);
        chatScrollView.verticalNormalizedPosition = 0f;
    }

    /// <summary>
    /// Appends a white italic line with no sender name.
    /// </summary>
    private void PrintSystemMessage(string message)
    {
        chatTextArea.text += "<color=#ffffff><i>" + message + "</i></color>\n";
    }

    /// <summary>
    /// Registers the four handlers that RemoveSmartFoxListeners later removes. It is called from
    /// Start.
    /// </summary>
    private void AddSmartFoxListeners()
    {
        sfs.AddEventListener(Sfs2X.Core.SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        sfs.AddEventListener(Sfs2X.Core.SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        sfs.AddEventListener(Sfs2X.Core.SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        sfs.AddEventListener(Sfs2X.Core.SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);

    }

    /// <summary>
    /// Removes the same four handlers registered in AddSmartFoxListeners, so this scene's methods
    /// stop receiving SmartFox events after the call.
    /// </summary>
    protected override void RemoveSmartFoxListeners()
    {
        if (sfs != null)
        {
            sfs.RemoveEventListener(Sfs2X.Core.SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
            sfs.RemoveEventListener(Sfs2X.Core.SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
            sfs.RemoveEventListener(Sfs2X.Core.SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
            sfs.RemoveEventListener(Sfs2X.Core.SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
        }
    }

}
