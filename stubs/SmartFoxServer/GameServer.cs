// A plain stand-in for the game's server (SmartFoxServer 2X with the game's extension): it keeps in memory what the
// clients send and answers from that, on 127.0.0.1. No game rules beyond what an answer needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace SmartFoxServer
{
    public class Account
    {
        public int Id;
        public string Login, Pass, Name, Email = "";
        public bool Guest;
        public byte[] Photo = new byte[0];
        public SFSObject Save;
        public readonly HashSet<int> Packs = new HashSet<int>(), GemPacks = new HashSet<int>();
        public int Gems, Likes;
        public readonly Dictionary<string, SFSObject> Prefs = new Dictionary<string, SFSObject>();
        public bool ChampMember;
        public int ChampScore;
        public string Country = "";
        public readonly List<SFSObject> Games = new List<SFSObject>();
    }

    public partial class GameServer
    {
        public const string Zone = "MiniHockey";

        class Session
        {
            public TcpClient Tcp;
            public Stream Stream;
            public Account Account;
        }

        class GameRoom
        {
            public int Id, Layer;
            public string Name;
            public bool Blitz;
            public readonly List<Session> Players = new List<Session>(), Reserved = new List<Session>();
        }

        // Settings: the championship and the location that GetLocation reports.
        public DateTime ChampEnd = DateTime.UtcNow.AddDays(7);
        public int ChampId = 1, Jackpot = 1000;
        public string Iso = "RU", Country = "Russia";

        public readonly List<Account> Accounts = new List<Account>();
        public int Port { get; private set; }

        readonly object gate = new object();
        readonly List<Session> sessions = new List<Session>();
        readonly List<GameRoom> rooms = new List<GameRoom>();
        readonly Dictionary<int, (Session from, Session to)> invitations = new Dictionary<int, (Session, Session)>();
        readonly Random random = new Random();
        TcpListener listener;
        int lastId;

        // Port 0 takes a free port; a server started again keeps its port and what it stored.
        public GameServer(int port = 0) { Port = port; }

        public void Start()
        {
            // Listens on the loopback address only, while SmartFoxServer takes the addresses and
            // ports it listens on from its configuration.
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(async () =>
            {
                try { while (true) Serve(await listener.AcceptTcpClientAsync()); }
                catch (Exception) { }
            });
        }

        public void Stop()
        {
            listener?.Stop();
            lock (gate) foreach (var s in sessions.ToList()) s.Tcp.Close();
        }

        void Serve(TcpClient tcp)
        {
            var s = new Session { Tcp = tcp, Stream = tcp.GetStream() };
            lock (gate) sessions.Add(s);
            Task.Run(() =>
            {
                try
                {
                    for (SFSObject m; (m = Wire.Read(s.Stream)) != null;)
                        lock (gate)
                            try { Handle(s, m); }
                            catch (Exception e) { Console.WriteLine("Request failed: " + e.Message); }
                }
                catch (Exception) { }
                lock (gate)
                {
                    LeaveRooms(s);
                    sessions.Remove(s);
                }
                tcp.Close();
            });
        }

        static SFSObject Event(string type, params object[] keysAndValues)
        {
            var e = new SFSObject();
            e.data["e"] = type;
            for (int i = 0; i < keysAndValues.Length; i += 2) e.data[(string)keysAndValues[i]] = keysAndValues[i + 1];
            return e;
        }

        static void Send(Session s, SFSObject message)
        {
            try { lock (s.Stream) Wire.Write(s.Stream, message); }
            catch (Exception) { }
        }

        static SFSObject Entity(int id, string name)
        {
            var o = new SFSObject();
            o.PutInt("id", id);
            o.PutUtfString("name", name);
            return o;
        }
        static SFSObject UserOf(Session s) => Entity(s.Account.Id, s.Account.Login);
        static SFSObject RoomOf(GameRoom r) => Entity(r.Id, r.Name);

        void Handle(Session s, SFSObject m)
        {
            switch (m.GetUtfString("r"))
            {
                case "login": Login(s, m); break;
                // No logout event goes back to the client, unlike SmartFoxServer, which answers a
                // logout request with one.
                case "logout": LeaveRooms(s); s.Account = null; break;
                case "join" when s.Account != null: Join(s, m.GetUtfString("roomName")); break;
                case "leave" when s.Account != null:
                    var room = m.ContainsKey("room") ? rooms.FirstOrDefault(r => r.Id == m.GetInt("room")) : rooms.LastOrDefault(r => r.Players.Contains(s));
                    if (room != null) Leave(s, room);
                    break;
                case "invite" when s.Account != null:
                    foreach (int id in (SFSArray)m.GetSFSArray("users"))
                        foreach (var to in sessions.Where(t => t.Account?.Id == id))
                        {
                            // An invitation is kept until it is replied to, with no time limit,
                            // unlike SmartFoxServer, whose invitations expire after the seconds
                            // given for an answer.
                            invitations[++lastId] = (s, to);
                            var invitation = Entity(lastId, s.Account.Login);
                            invitation.PutSFSObject("params", (SFSObject)m.GetSFSObject("params"));
                            Send(to, Event(SFSEvent.INVITATION, "invitation", invitation));
                        }
                    break;
                case "inviteReply" when invitations.Remove(m.GetInt("invitation"), out var asked):
                    Send(asked.from, Event(SFSEvent.INVITATION_REPLY, "reply", m.GetInt("reply"), "user", UserOf(asked.to)));
                    break;
                case "ext" when s.Account != null: Extension(s, m.GetUtfString("cmd"), (SFSObject)m.GetSFSObject("params"), m.GetInt("room")); break;
            }
        }

        // Registration (evt "reg") or login (evt "login"); the errors are the codes the game reads.
        void Login(Session s, SFSObject m)
        {
            string login = m.GetUtfString("userName"), pass = m.GetUtfString("password");
            var p = (SFSObject)m.GetSFSObject("params");
            var account = Accounts.FirstOrDefault(a => a.Login == login && login != "");
            var data = new SFSObject();
            string error = m.GetUtfString("zone") != Zone ? "Zone " + m.GetUtfString("zone") + " does not exist"
                : p.GetUtfString("evt") == "reg" ? (account != null ? "1" : null)
                : login == "" ? "2" : account == null ? "3" : account.Pass != pass ? (account.Guest ? "2" : "1") : null;
            if (error != null)
            {
                Send(s, Event(SFSEvent.LOGIN_ERROR, "errorMessage", error));
                return;
            }
            if (p.GetUtfString("evt") == "reg")
            {
                account = new Account { Id = ++lastId, Login = login, Pass = pass, Name = p.GetUtfString("name") ?? "", Email = p.GetUtfString("email") ?? "" };
                account.Photo = p.GetByteArray("photo")?.Bytes ?? account.Photo;
                // A guest is named by the server, with a password it makes.
                if (login == "")
                {
                    (account.Guest, account.Login, account.Pass) = (true, "guest" + account.Id, random.Next().ToString("x8"));
                    if (account.Name == "") account.Name = "Guest " + account.Id;
                }
                Accounts.Add(account);
                data.PutUtfString("pass", account.Pass);
            }
            data.PutUtfString("name", account.Name);
            data.PutBool("new", p.GetUtfString("evt") == "reg");
            data.PutUtfString("login", account.Login);
            s.Account = account;
            Console.WriteLine("Login " + account.Login);
            Send(s, Event(SFSEvent.LOGIN, "user", UserOf(s), "data", data));
        }

        // find-blitz and inviteGame: the first player asking gets a new room ("create"), the second the same ("found").
        void Reserve(Session s, Func<GameRoom, bool> fits, Func<GameRoom> create)
        {
            Unreserve(s);
            var room = rooms.FirstOrDefault(r => fits(r) && r.Reserved.Union(r.Players).Count() < 2);
            string state = room == null ? "create" : "found";
            if (room == null) rooms.Add(room = create());
            room.Reserved.Add(s);
            var answer = new SFSObject();
            answer.PutUtfString("roomName", room.Name);
            answer.PutUtfString("state", state);
            Reply(s, "createdRoom", answer);
        }

        void Unreserve(Session s)
        {
            foreach (var r in rooms) r.Reserved.Remove(s);
            rooms.RemoveAll(r => r.Reserved.Count == 0 && r.Players.Count == 0);
        }

        void Join(Session s, string name)
        {
            var room = rooms.FirstOrDefault(r => r.Name == name);
            // A room is always full at two players, while SmartFoxServer takes each room's user
            // limit from that room's settings.
            if (room == null || room.Players.Count >= 2)
            {
                Send(s, Event(SFSEvent.ROOM_JOIN_ERROR, "errorMessage", room == null ? "No room " + name : "Room " + name + " is full"));
                return;
            }
            foreach (var r in rooms.Where(r => r.Players.Contains(s)).ToList()) Leave(s, r);
            foreach (var other in room.Players) Send(other, Event(SFSEvent.USER_ENTER_ROOM, "user", UserOf(s), "room", RoomOf(room)));
            room.Players.Add(s);
            Send(s, Event(SFSEvent.ROOM_JOIN, "room", RoomOf(room)));
            if (room.Players.Count == 2)
            {
                var active = new SFSObject();
                active.PutBool("active", true);
                foreach (var p in room.Players) Reply(p, "active_room", active);
            }
        }

        void Leave(Session s, GameRoom room)
        {
            if (!room.Players.Contains(s)) return;
            foreach (var p in room.Players) Send(p, Event(SFSEvent.USER_EXIT_ROOM, "user", UserOf(s), "room", RoomOf(room)));
            room.Players.Remove(s);
            room.Reserved.Remove(s);
            if (room.Players.Count == 0 && room.Reserved.Count == 0) rooms.Remove(room);
        }

        void LeaveRooms(Session s)
        {
            if (s.Account == null) return;
            foreach (var r in rooms.Where(r => r.Players.Contains(s)).ToList()) Leave(s, r);
            Unreserve(s);
        }

        static void Reply(Session s, string cmd, SFSObject answer) => Send(s, Event(SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", answer));
    }
}
