// Replacement of the SmartFox client API (Sfs2X), with only the members the scripts call. Requests go
// to SmartFoxServerStandIn in this process; its answers queue on the client and reach the listeners
// only in ProcessEvents, as with the real client.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
    public class SmartFox
    {
        readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
        readonly Queue<(BaseEvent evt, Action apply)> queue = new Queue<(BaseEvent, Action)>();
        internal string zone;
        internal Room joined;

        public SmartFox()
        {
            RoomManager = new Entities.Managers.RoomManager(this);
        }

        public bool IsConnected { get; internal set; }
        public User MySelf { get; internal set; }
        public Room LastJoinedRoom { get; internal set; }
        public Entities.Managers.RoomManager RoomManager { get; }

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            if (!listeners.TryGetValue(eventType, out var list)) listeners[eventType] = list = new List<EventListenerDelegate>();
            list.Add(listener);
        }

        public void RemoveEventListener(string eventType, EventListenerDelegate listener)
        {
            if (listeners.TryGetValue(eventType, out var list)) list.RemoveAll(l => l == listener);
        }

        /// <summary>
        /// In this stub only the zone is kept: Host and Port are ignored and the server code in
        /// this process answers. The real client opens a network connection to that host and port.
        /// </summary>
        public void Connect(ConfigData config)
        {
            zone = config.Zone;
            SmartFoxServerStandIn.Connect(this);
        }

        public void Send(IRequest request)
        {
            if (!IsConnected)
            {
                Console.WriteLine($"[smartfox] not connected: {request.GetType().Name} dropped");
                return;
            }
            ((BaseRequest)request).Execute(this);
        }

        public void ProcessEvents()
        {
            while (queue.Count > 0)
            {
                var (evt, apply) = queue.Dequeue();
                apply?.Invoke();
                if (listeners.TryGetValue(evt.Type, out var list))
                    foreach (EventListenerDelegate listener in list.ToArray()) listener(evt);
            }
        }

        internal void Enqueue(string type, Dictionary<string, object> parameters, Action apply = null) =>
            queue.Enqueue((new BaseEvent(type, parameters), apply));
    }
}

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type, IDictionary<string, object> parameters)
        {
            Type = type;
            Params = parameters;
        }

        public string Type { get; }
        public IDictionary<string, object> Params { get; }
    }

    public static class SFSEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_ADD = "roomAdd";
        public const string PUBLIC_MESSAGE = "publicMessage";
        public const string USER_ENTER_ROOM = "userEnterRoom";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string ROOM_VARIABLES_UPDATE = "roomVariablesUpdate";
    }
}

namespace Sfs2X.Util
{
    public class ConfigData
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string Zone { get; set; }
        public bool Debug { get; set; }
    }
}

namespace Sfs2X.Entities
{
    public class User
    {
        public User(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Room
    {
        internal readonly List<User> users = new List<User>();
        internal readonly List<RoomVariable> variables = new List<RoomVariable>();
        internal readonly string zone;

        internal Room(string name, string zone)
        {
            Name = name;
            this.zone = zone;
        }

        public string Name { get; }
        public int UserCount => users.Count;
        public RoomVariable GetVariable(string name) => variables.FirstOrDefault(v => v.Name == name);
        public bool ContainsVariable(string name) => GetVariable(name) != null;
        public List<RoomVariable> GetVariables() => variables.ToList();
    }
}

namespace Sfs2X.Entities.Managers
{
    public class RoomManager
    {
        readonly SmartFox client;
        internal RoomManager(SmartFox client) { this.client = client; }

        public List<Room> GetRoomList() => SmartFoxServerStandIn.RoomsOf(client.zone);
    }
}

namespace Sfs2X.Entities.Variables
{
    public interface RoomVariable
    {
        string Name { get; }
        string GetStringValue();
        int GetIntValue();
        bool IsNull();
    }

    public class SFSRoomVariable : RoomVariable
    {
        public SFSRoomVariable(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
        public bool IsPersistent { get; set; }
        public bool IsPrivate { get; set; }
        public string GetStringValue() => Convert.ToString(Value, CultureInfo.InvariantCulture);
        public int GetIntValue() => Convert.ToInt32(Value, CultureInfo.InvariantCulture);
        public bool IsNull() => Value == null;
    }
}

namespace Sfs2X.Entities.Data
{
    public interface ISFSObject { }

    public class SFSObject : ISFSObject { }
}

namespace Sfs2X.Requests
{
    public interface IRequest { }

    public abstract class BaseRequest : IRequest
    {
        internal abstract void Execute(SmartFox client);
    }

    public class LoginRequest : BaseRequest
    {
        readonly string userName, zoneName;
        /// <summary>
        /// The password is ignored in this stub; the real request sends it to the server with the
        /// user name.
        /// </summary>
        public LoginRequest(string userName, string password, string zoneName)
        {
            this.userName = userName;
            this.zoneName = zoneName;
        }
        internal override void Execute(SmartFox client) => SmartFoxServerStandIn.Login(client, userName, zoneName);
    }

    public class JoinRoomRequest : BaseRequest
    {
        readonly string roomName;
        public JoinRoomRequest(string roomName) { this.roomName = roomName; }
        internal override void Execute(SmartFox client) => SmartFoxServerStandIn.Join(client, roomName);
    }

    public class LeaveRoomRequest : BaseRequest
    {
        readonly Room room;
        public LeaveRoomRequest(Room room) { this.room = room; }
        internal override void Execute(SmartFox client) => SmartFoxServerStandIn.Leave(client, room);
    }

    public class PublicMessageRequest : BaseRequest
    {
        readonly string message;
        public PublicMessageRequest(string message) { this.message = message; }
        internal override void Execute(SmartFox client) => SmartFoxServerStandIn.Say(client.joined, client.MySelf, message);
    }

    public class SetRoomVariablesRequest : BaseRequest
    {
        readonly ICollection<RoomVariable> variables;
        public SetRoomVariablesRequest(ICollection<RoomVariable> roomVariables) { variables = roomVariables; }
        internal override void Execute(SmartFox client) => SmartFoxServerStandIn.SetVariables(client.joined, variables);
    }

    public class ExtensionRequest : BaseRequest
    {
        readonly string command;
        /// <summary>
        /// The parameters and room are ignored and nothing is sent; this stub only prints a line.
        /// The real request sends the command to the server's zone or room extension.
        /// </summary>
        public ExtensionRequest(string extCmd, ISFSObject parameters, Room room) { command = extCmd; }
        internal override void Execute(SmartFox client) =>
            Console.WriteLine($"[smartfox stand-in] no server extension runs here: \"{command}\" is not answered");
    }
}
