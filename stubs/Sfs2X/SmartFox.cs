// Replaces the SmartFox client: SmartFox talks TCP to ConfigData.Host:Port in frames of a 4-byte big-endian length and a
// binary SFSObject. With ThreadSafeMode its events wait in a queue until ProcessEvents().
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
    public class SmartFox
    {
        readonly Dictionary<string, EventListenerDelegate> listeners = new Dictionary<string, EventListenerDelegate>();
        readonly ConcurrentQueue<BaseEvent> events = new ConcurrentQueue<BaseEvent>();
        TcpClient tcp;
        Stream stream;
        bool closing;
        User me;

        public bool ThreadSafeMode { get; set; }
        public SFSRoomManager RoomManager { get; } = new SFSRoomManager();
        public List<Room> JoinedRooms => RoomManager.GetJoinedRooms();

        public void AddEventListener(string eventType, EventListenerDelegate listener) =>
            listeners[eventType] = listeners.TryGetValue(eventType, out var had) ? had + listener : listener;
        public void RemoveAllEventListeners() => listeners.Clear();

        // CONNECTION tells how the connect ended; CONNECTION_LOST follows when the link drops.
        public void Connect(ConfigData cfg)
        {
            var client = new TcpClient();
            Task.Run(async () =>
            {
                try { await client.ConnectAsync(cfg.Host, cfg.Port); }
                catch (Exception e)
                {
                    Raise(SFSEvent.CONNECTION, "success", false, "errorMessage", e.Message);
                    return;
                }
                (tcp, stream) = (client, client.GetStream());
                Raise(SFSEvent.CONNECTION, "success", true);
                try { for (SFSObject message; (message = Wire.Read(stream)) != null;) Receive(message); }
                catch (Exception) { }
                // Only "manual" or "unknown" is given here; the real client also reports reasons
                // such as idle, kick and ban.
                Raise(SFSEvent.CONNECTION_LOST, "reason", closing ? "manual" : "unknown");
            });
        }

        public void Disconnect()
        {
            closing = true;
            tcp?.Close();
        }
        /// <summary>
        /// The real client's KillConnection simulates an abrupt drop, while here it is a plain
        /// Disconnect, so CONNECTION_LOST then reports "manual".
        /// </summary>
        public void KillConnection() => Disconnect();

        public void Send(IRequest request)
        {
            if (stream == null) return;
            try { lock (stream) Wire.Write(stream, request.Message); }
            catch (Exception) { }
        }

        public void ProcessEvents()
        {
            while (events.TryDequeue(out var e)) Fire(e);
        }

        // A server message: "e" names the event; users, rooms and invitations come as objects of their fields.
        void Receive(SFSObject m)
        {
            var args = new List<object>();
            foreach (var key in m.GetKeys().Where(k => k != "e"))
            {
                var v = m.data[key];
                var o = v as SFSObject;
                args.Add(key);
                args.Add(key == "user" ? new SFSUser(o.GetInt("id"), o.GetUtfString("name"))
                    : key == "room" ? new SFSRoom(o.GetInt("id"), o.GetUtfString("name"))
                    : key == "invitation" ? new SFSInvitation(o.GetInt("id"), (SFSObject)o.GetSFSObject("params"))
                    : key == "reply" ? (InvitationReply)(int)v
                    : v);
            }
            Raise(m.GetUtfString("e"), args.ToArray());
        }

        void Raise(string type, params object[] keysAndValues)
        {
            var e = new BaseEvent(type);
            for (int i = 0; i < keysAndValues.Length; i += 2) e.Params[keysAndValues[i]] = keysAndValues[i + 1];
            if (ThreadSafeMode) events.Enqueue(e); else Fire(e);
        }

        void Fire(BaseEvent e)
        {
            var user = e.Params["user"] as User;
            var room = e.Params["room"] as Room;
            if (e.Type == SFSEvent.LOGIN) me = user;
            if (e.Type == SFSEvent.ROOM_JOIN) RoomManager.joined.Add(room);
            if (e.Type == SFSEvent.USER_EXIT_ROOM && user.Id == me?.Id) RoomManager.joined.RemoveAll(r => r.Id == room.Id);
            if (e.Type == SFSEvent.CONNECTION_LOST) RoomManager.joined.Clear();
            if (listeners.TryGetValue(e.Type, out var listener)) listener(e);
        }
    }
}

namespace Sfs2X.Util
{
    public class ConfigData
    {
        public string Host { get; set; } = "127.0.0.1";
        public int Port { get; set; } = 9933;
        public string Zone { get; set; }
    }

    public class ByteArray
    {
        public ByteArray(byte[] data) { Bytes = data ?? new byte[0]; }
        public byte[] Bytes { get; }
        public int Length => Bytes.Length;
    }

    // A frame: a 4-byte big-endian length, then the binary SFSObject.
    internal static class Wire
    {
        /// <summary>
        /// The real SmartFox protocol opens each packet with a header byte of flags, while frames
        /// here begin straight with the length, so this client only talks to a server using these
        /// frames.
        /// </summary>
        internal static void Write(Stream s, SFSObject message)
        {
            var body = message.ToBinary().Bytes;
            var length = BitConverter.GetBytes(body.Length);
            if (BitConverter.IsLittleEndian) Array.Reverse(length);
            s.Write(length.Concat(body).ToArray());
            s.Flush();
        }

        // Null when the link has closed.
        internal static SFSObject Read(Stream s)
        {
            var length = ReadExactly(s, 4);
            if (length == null) return null;
            if (BitConverter.IsLittleEndian) Array.Reverse(length);
            var body = ReadExactly(s, BitConverter.ToInt32(length));
            return body == null ? null : SFSObject.NewFromBinaryData(new ByteArray(body));
        }

        static byte[] ReadExactly(Stream s, int n)
        {
            var buffer = new byte[n];
            try { s.ReadExactly(buffer); }
            catch (EndOfStreamException) { return null; }
            return buffer;
        }
    }
}

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type) { Type = type; }
        public string Type { get; }
        public IDictionary Params { get; } = new Hashtable();
    }

    public static class SFSEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string ROOM_ADD = "roomAdd";
        public const string ROOM_CREATION_ERROR = "roomCreationError";
        public const string USER_ENTER_ROOM = "userEnterRoom";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string INVITATION = "invitation";
        public const string INVITATION_REPLY = "invitationReply";
    }
}
