// In-process stand-in of the game's SmartFox server: one per process, serving every SmartFox client of
// the process, so two players can meet. It keeps zones, rooms, users and room variables, and sends out
// the events the requests cause. The game's round logic (clock, acronym, points) runs in the real
// server's extension and is not rebuilt: the example and the tests play that part through
// SetRoomVariable and SendPublicMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;

namespace Sfs2X
{
    public static class SmartFoxServerStandIn
    {
        static readonly List<SmartFox> clients = new List<SmartFox>();
        static readonly List<Room> rooms = new List<Room>();
        static int nextId;

        public static bool IsRunning { get; private set; } = true;

        public static void Start() => IsRunning = true;

        /// <summary>Connected clients lose their connection, and new ones are refused.</summary>
        public static void Stop()
        {
            IsRunning = false;
            foreach (SmartFox client in clients.ToList())
            {
                Drop(client);
                client.Enqueue(SFSEvent.CONNECTION_LOST, new Dictionary<string, object> { ["reason"] = "server stopped" }, () => client.IsConnected = false);
            }
        }

        /// <summary>Forgets every client and room, and runs again.</summary>
        public static void Reset()
        {
            clients.Clear();
            rooms.Clear();
            IsRunning = true;
        }

        /// <summary>As the game's server: sets a room variable (null removes it) and sends the update.</summary>
        public static void SetRoomVariable(string roomName, string name, object value) =>
            SetVariables(Find(roomName), new RoomVariable[] { new SFSRoomVariable(name, value) });

        /// <summary>As the game's server: posts a public message in the room as the named user.</summary>
        public static void SendPublicMessage(string roomName, string userName, string message)
        {
            Room room = Find(roomName);
            Say(room, room?.users.FirstOrDefault(u => u.Name == userName) ?? new User(userName), message);
        }

        static Room Find(string roomName)
        {
            Room room = rooms.FirstOrDefault(r => r.Name == roomName);
            if (room == null) Console.WriteLine($"[smartfox stand-in] no room \"{roomName}\"");
            return room;
        }

        internal static List<Room> RoomsOf(string zone) => rooms.Where(r => r.zone == zone).ToList();

        static List<SmartFox> InRoom(Room room) => clients.Where(c => c.MySelf != null && room.users.Contains(c.MySelf)).ToList();

        internal static void Connect(SmartFox client)
        {
            if (!IsRunning)
            {
                client.Enqueue(SFSEvent.CONNECTION, new Dictionary<string, object> { ["success"] = false, ["errorMessage"] = "connection refused: the SmartFox server is not running" });
                return;
            }
            clients.Add(client);
            client.Enqueue(SFSEvent.CONNECTION, new Dictionary<string, object> { ["success"] = true }, () => client.IsConnected = true);
        }

        internal static void Login(SmartFox client, string userName, string zone)
        {
            client.zone = zone;
            client.MySelf = new User(string.IsNullOrEmpty(userName) ? "Guest#" + ++nextId : userName);
            client.Enqueue(SFSEvent.LOGIN, new Dictionary<string, object> { ["user"] = client.MySelf, ["zone"] = zone });
        }

        // A missing room is created; joining leaves the room joined before.
        internal static void Join(SmartFox client, string roomName)
        {
            Room room = rooms.FirstOrDefault(r => r.zone == client.zone && r.Name == roomName);
            if (room == null)
            {
                room = new Room(roomName, client.zone);
                rooms.Add(room);
                foreach (SmartFox other in clients.Where(c => c != client && c.MySelf != null && c.zone == room.zone))
                    other.Enqueue(SFSEvent.ROOM_ADD, new Dictionary<string, object> { ["room"] = room });
            }
            Leave(client, client.joined);
            foreach (SmartFox other in InRoom(room))
                other.Enqueue(SFSEvent.USER_ENTER_ROOM, new Dictionary<string, object> { ["user"] = client.MySelf, ["room"] = room });
            room.users.Add(client.MySelf);
            client.joined = room;
            client.Enqueue(SFSEvent.ROOM_JOIN, new Dictionary<string, object> { ["room"] = room }, () => client.LastJoinedRoom = room);
        }

        internal static void Leave(SmartFox client, Room room)
        {
            if (room == null || !room.users.Remove(client.MySelf)) return;
            if (client.joined == room) client.joined = null;
            if (client.LastJoinedRoom == room) client.LastJoinedRoom = null;
            foreach (SmartFox other in InRoom(room))
                other.Enqueue(SFSEvent.USER_EXIT_ROOM, new Dictionary<string, object> { ["user"] = client.MySelf, ["room"] = room });
        }

        internal static void Say(Room room, User sender, string message)
        {
            if (room == null) return;
            foreach (SmartFox client in InRoom(room))
                client.Enqueue(SFSEvent.PUBLIC_MESSAGE, new Dictionary<string, object> { ["sender"] = sender, ["message"] = message, ["room"] = room });
        }

        internal static void SetVariables(Room room, ICollection<RoomVariable> variables)
        {
            if (room == null) return;
            foreach (RoomVariable variable in variables)
            {
                int index = room.variables.FindIndex(v => v.Name == variable.Name);
                if (variable.IsNull()) room.variables.RemoveAll(v => v.Name == variable.Name);
                else if (index >= 0) room.variables[index] = variable;
                else room.variables.Add(variable);
            }
            List<string> changed = variables.Select(v => v.Name).ToList();
            foreach (SmartFox client in InRoom(room))
                client.Enqueue(SFSEvent.ROOM_VARIABLES_UPDATE, new Dictionary<string, object> { ["room"] = room, ["changedVars"] = changed });
        }

        static void Drop(SmartFox client)
        {
            clients.Remove(client);
            Leave(client, client.joined);
        }
    }
}
