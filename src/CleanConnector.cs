/*
 * Connects a new SmartFox client to a fixed zone on Start, logs in as a guest once the connection
 * succeeds, and then logs the room list, new rooms, joins and disconnects. The client queues its
 * events until ProcessEvents is called, which Update does each frame, so the component must stay
 * enabled for the login to go ahead.
 */
using System;
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Util;

public class CleanConnector : MonoBehaviour
{
    private SmartFox sfs;
    private string zoneName = "AcroRage-Clean";

    void Start()
    {
        ConnectToCleanZone();
    }

    public void ConnectToCleanZone()
    {
        Debug.Log($"🔌 Attempting to connect to SmartFoxServer as Guest_{UnityEngine.Random.Range(1000, 9999)}...");
        sfs = new SmartFox();

        // Register event handlers
        sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
        sfs.AddEventListener(SFSEvent.ROOM_ADD, OnRoomAdd); // ✅ Listen for new rooms
        sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);

        // Connect returns before the connection is made; its outcome arrives later in
        // OnConnection, which starts the login.
        ConfigData connectionConfig = new ConfigData();
        connectionConfig.Host = "game-server.example";
        connectionConfig.Port = 9933;
        connectionConfig.Zone = zoneName;
        // Turns on the client's own debug logging.
        connectionConfig.Debug = true;

        // Connect to the SmartFoxServer
        sfs.Connect(connectionConfig);
    }

    private void OnConnection(BaseEvent evt)
    {
        // On failure the server's errorMessage is logged and no login is attempted.
        if ((bool)evt.Params["success"])
        {
            Debug.Log("✅ Connected to " + zoneName + " zone!");

            // Empty username logs in as a guest
            sfs.Send(new LoginRequest("", "", zoneName));
        }
        else
        {
            Debug.LogError("❌ Connection failed: " + evt.Params["errorMessage"]);
        }
    }

    private void OnLogin(BaseEvent evt)
    {
        Debug.Log("🎉 Successfully logged into " + zoneName + "!");

        // Fetch available rooms
        var rooms = sfs.RoomManager.GetRoomList();
        Debug.Log($"📦 Room count: {rooms.Count}");

        foreach (var room in rooms)
        {
            Debug.Log($"🧩 Room found: {room.Name} ({room.UserCount} users)");
        }
    }

    private void OnRoomAdd(BaseEvent evt)
    {
        Room newRoom = (Room)evt.Params["room"];
        Debug.Log("➕ New room added: " + newRoom.Name);
    }

    private void OnRoomJoin(BaseEvent evt)
    {
        Room joinedRoom = (Room)evt.Params["room"];
        Debug.Log("✅ Joined room: " + joinedRoom.Name);
    }

    private void OnConnectionLost(BaseEvent evt)
    {
        Debug.LogWarning("⚠️ Lost connection to SmartFoxServer (" + zoneName + " zone).");
    }

    // Process SmartFoxServer events
    void Update()
    {
        if (sfs != null)
        {
            // Dispatches the queued SmartFox events to the handlers above on the main thread.
            sfs.ProcessEvents();
        }
    }
}
