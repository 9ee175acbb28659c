using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using SmartFoxServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The game's client on the scenes the game builds, with the server stand-in started for the test.
    public abstract class OnlineTest : GameTest, IDisposable
    {
        protected readonly GameServer server = new GameServer();
        protected GameClient client;

        protected OnlineTest()
        {
            Host.Prefabs.Register();
            Host.Scenes.Register();
            EngineLoop.Scenes["main_menu"] = () => Host.Scenes.Camera();
            Application.LoadLevel("main_menu");
            EngineLoop.Frame();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            server.Stop();
        }

        protected static void Until(Func<bool> done, float seconds = 5) => Assert.True(EngineLoop.RunUntil(done, seconds));

        // A new GameClient; with connect, the server starts and the client connects to it.
        protected GameClient NewClient(bool connect = true)
        {
            client = new GameObject("GameClient").AddComponent<GameClient>();
            client.server = "127.0.0.1";
            client.pingText = new GameObject("ping").AddComponent<UnityEngine.UI.Text>();
            EngineLoop.Frame();
            if (!connect) return client;
            if (server.Port == 0) server.Start();
            GameClient.cfg.Port = server.Port;
            client.Connection();
            Until(() => GameClient.isConnnected);
            return client;
        }

        // Registers and logs in the client, as login.cs does through GameClient.
        protected SFSObject Register(string login = "m_ann", string pass = "pw", string name = "Ann", byte[] photo = null)
        {
            SFSObject answer = null;
            client.OnLoginAction += a => answer = a;
            GameClient.Registration(login, pass, name, photo ?? new byte[1], "", "");
            Until(() => answer != null);
            return answer;
        }

        protected Account AccountOf(string login) => server.Accounts.Find(a => a.Login == login);

        protected static byte[] Png(int width, int height) => new Texture2D(width, height).EncodeToPNG();

        // PreloaderPanel finds its object when it is first used, as in a new run once the scene is built.
        protected static void PreloaderFindsItsPanel() =>
            typeof(PreloaderPanel).GetField("P", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, GameObject.Find("ValraTia"));

        // The code's fixed hosts, reached through the proxy, answer body; null: the proxy refuses.
        protected static void Proxied(string body, Action run)
        {
            var kept = System.Net.Http.HttpClient.DefaultProxy;
            System.Net.Http.HttpClient.DefaultProxy = new WebProxy(body == null ? "http://127.0.0.1:1/" : Serve(Encoding.ASCII.GetBytes(body)));
            try { run(); }
            finally { System.Net.Http.HttpClient.DefaultProxy = kept; }
        }

        // The GETs answered by the servers of Serve, and their request lines.
        protected static int served;
        protected static readonly System.Collections.Concurrent.ConcurrentQueue<string> requests = new System.Collections.Concurrent.ConcurrentQueue<string>();

        // A local web server that answers every GET with body; its address.
        protected static string Serve(byte[] body)
        {
            var web = new TcpListener(IPAddress.Loopback, 0);
            web.Start();
            Task.Run(() =>
            {
                for (int answers = 0; answers < 5; answers++)
                {
                    using var browser = web.AcceptTcpClient();
                    var stream = browser.GetStream();
                    var request = new byte[4096];
                    int read = stream.ReadAtLeast(request, 1, false);
                    requests.Enqueue(Encoding.ASCII.GetString(request, 0, read).Split('\r')[0]);
                    stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
                    stream.Write(body);
                    System.Threading.Interlocked.Increment(ref served);
                }
                web.Stop();
            });
            return "http://127.0.0.1:" + ((IPEndPoint)web.LocalEndpoint).Port + "/";
        }

        protected static SFSObject Params(params object[] keysAndValues)
        {
            var o = new SFSObject();
            for (int i = 0; i < keysAndValues.Length; i += 2)
                switch (keysAndValues[i + 1])
                {
                    case int n: o.PutInt((string)keysAndValues[i], n); break;
                    case bool b: o.PutBool((string)keysAndValues[i], b); break;
                    case byte[] bytes: o.PutByteArray((string)keysAndValues[i], new ByteArray(bytes)); break;
                    default: o.PutUtfString((string)keysAndValues[i], (string)keysAndValues[i + 1]); break;
                }
            return o;
        }
    }

    // A second player, played by the test over its own Sfs2X connection. Its events are handled in the frames; it speaks
    // the "update" relay as the game does, and acknowledges each packet unless holdAcks is set.
    public class Opponent : MonoBehaviour
    {
        public readonly SmartFox fox = new SmartFox { ThreadSafeMode = true };
        public readonly List<BaseEvent> events = new List<BaseEvent>();
        public readonly List<KeyValuePair<int, string>> packets = new List<KeyValuePair<int, string>>();
        public User me;
        public bool holdAcks;
        public int number;

        public static Opponent LogIn(GameServer server, string login, string name, byte[] photo = null)
        {
            var opponent = new GameObject("opponent " + login).AddComponent<Opponent>();
            DontDestroyOnLoad(opponent.gameObject);
            foreach (var type in new[] { SFSEvent.CONNECTION, SFSEvent.LOGIN, SFSEvent.ROOM_JOIN, SFSEvent.USER_EXIT_ROOM, SFSEvent.EXTENSION_RESPONSE,
                SFSEvent.INVITATION, SFSEvent.INVITATION_REPLY })
                opponent.fox.AddEventListener(type, opponent.Heard);
            opponent.fox.Connect(new ConfigData { Host = "127.0.0.1", Port = server.Port, Zone = "MiniHockey" });
            opponent.Wait(SFSEvent.CONNECTION);
            var data = new SFSObject();
            data.PutUtfString("evt", "reg");
            data.PutUtfString("name", name);
            data.PutByteArray("photo", new ByteArray(photo));
            opponent.fox.Send(new LoginRequest(login, "pw", "MiniHockey", data));
            opponent.me = (User)opponent.Wait(SFSEvent.LOGIN).Params["user"];
            return opponent;
        }

        void Update() => fox.ProcessEvents();
        void OnDestroy() => fox.Disconnect();

        void Heard(BaseEvent e)
        {
            var p = e.Params["params"] as SFSObject;
            if ((string)e.Params["cmd"] != "update")
                events.Add(e);
            else if (p.GetBool("isData"))
            {
                var bytes = p.GetBool("isByte") ? p.GetByteArray("data").Bytes : streaming.ConvertStringToByteData(p.GetUtfString("data"));
                packets.Add(new KeyValuePair<int, string>(p.GetInt("number"), Encoding.UTF8.GetString(LzfCodec.Decompress(bytes))));
                if (!holdAcks) Ack(p.GetInt("number"));
            }
        }

        public void Ack(int packet)
        {
            var ack = new SFSObject();
            ack.PutInt("number", packet);
            ack.PutBool("isData", false);
            fox.Send(new ExtensionRequest("update", ack, fox.JoinedRooms[0]));
        }

        // Waits, running frames, for an event (an extension answer by its cmd) and takes it.
        public BaseEvent Wait(string type, string cmd = null)
        {
            BaseEvent found = null;
            Assert.True(EngineLoop.RunUntil(() => (found = events.Find(e => e.Type == type && (cmd == null || (string)e.Params["cmd"] == cmd))) != null, 5));
            events.Remove(found);
            return found;
        }

        // Sends actions in the game's text form as one relay packet; a number given again repeats that packet. With
        // isByte the text is a command's JSON, sent as bytes.
        public void Send(string actions, int packet = -1, bool isByte = false)
        {
            var data = new SFSObject();
            data.PutBool("isData", true);
            data.PutInt("id", packet < 0 ? number : packet);
            data.PutInt("number", packet < 0 ? number++ : packet);
            data.PutBool("isByte", isByte);
            var bytes = LzfCodec.Compress(Encoding.UTF8.GetBytes(actions));
            if (isByte) data.PutByteArray("data", new ByteArray(bytes));
            else data.PutUtfString("data", streaming.ConvertByteDataToString(bytes));
            fox.Send(new ExtensionRequest("update", data, fox.JoinedRooms[0]));
        }

        public bool Got(string text) => packets.Exists(p => p.Value.Contains(text));
    }
}
