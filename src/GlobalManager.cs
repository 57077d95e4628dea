/*
 * Carries the player into a room through a chain of event handlers. Start creates the client and
 * connects. A successful connection sends a login with playerName, and the login handler keeps the
 * name the server returns and sends a join for currentRoomName. The handlers run only when Update
 * calls ProcessEvents, so the chain advances only while frames run. PlayVoicemail separately
 * downloads a WAV clip and plays it on this object's AudioSource.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Util;

/// <summary>
/// Kept across scenes. Owns the player's SmartFox client: connects, logs in as playerName, joins
/// currentRoomName and processes the client's events every frame. A second copy destroys itself.
/// </summary>
public class GlobalManager : MonoBehaviour
{
    public static GlobalManager Instance;

    public SmartFox sfs;
    public string playerName;
    public string currentRoomName;

    public string host = "game-server.example";
    public int port = 9933;
    public string zone = "AcroRage-Clean";

    void Awake()
    {
        // A later manager destroys its own object, and Instance keeps pointing at the first.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        sfs = new SmartFox();
        sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
        sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);

        ConfigData connectionConfig = new ConfigData();
        connectionConfig.Host = host;
        connectionConfig.Port = port;
        connectionConfig.Zone = zone;
        sfs.Connect(connectionConfig);
    }

    public SmartFox GetSfsClient()
    {
        return sfs;
    }

    private void OnConnection(BaseEvent evt)
    {
        // On failure no login is sent, so the room is never joined.
        if ((bool)evt.Params["success"])
        {
            sfs.Send(new LoginRequest(playerName, "", zone));
        }
        else
        {
            Debug.LogError("❌ Connection failed: " + evt.Params["errorMessage"]);
        }
    }

    private void OnLogin(BaseEvent evt)
    {
        // The server may change the name (a guest gets one), so the logged-in name is kept.
        playerName = ((User)evt.Params["user"]).Name;
        PlayerPrefs.SetString("Username", playerName);
        PlayerPrefs.Save();
        Debug.Log("🎉 Logged in as " + playerName);

        // The join is sent only after login, using the room name set at that moment.
        sfs.Send(new JoinRoomRequest(currentRoomName));
    }

    private void OnRoomJoin(BaseEvent evt)
    {
        Debug.Log("✅ Joined room: " + ((Room)evt.Params["room"]).Name);
    }

    private void OnConnectionLost(BaseEvent evt)
    {
        Debug.LogWarning("⚠️ Lost connection to SmartFoxServer.");
    }

    void Update()
    {
        // The check covers frames that run before Start has created the client.
        if (sfs != null)
        {
            sfs.ProcessEvents();
        }
    }

    public void PlayVoicemail(string url)
    {
        StartCoroutine(DownloadAndPlay(url));
    }

    IEnumerator DownloadAndPlay(string url)
    {
        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.WAV))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("❌ Voicemail download failed: " + www.error);
                yield break;
            }

            AudioSource source = GetComponent<AudioSource>();
            // The AudioSource is added on first use and reused for later voicemails.
            if (source == null)
                source = gameObject.AddComponent<AudioSource>();

            source.clip = DownloadHandlerAudioClip.GetContent(www);
            source.Play();
            Debug.Log("▶️ Playing voicemail: " + url);
        }
    }
}
