/*
 * Exercises GameClient end to end against the server started by OnlineTest. NewClient creates a
 * client, connected unless told otherwise, and Register signs up an account. Until waits for a
 * condition. Each test starts a request through a static GameClient call and catches the answer
 * through the client's callback or event. It then checks GameSettings, PlayerPrefs or caches on
 * the client side, and the stored account through AccountOf on the server side. Offline queues
 * such as ActionSaveList, ActionSaveListGems and Prefs.Instance.prefs are filled first and carried
 * over to a new client. They must drain once a login lets them be sent.
 */
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Game.Tests
{
    // GameClient's account, save data, prefs, championship, chat, players and connection, against the server stand-in.
    public class OnlineClientTests : OnlineTest
    {
        [Fact]
        public void ConnectsOrOffersToRetry()
        {
            // Port 1 has no server, so the first attempt reports false and opens a retry dialog
            // with the connection-lost text.
            NewClient(connect: false);
            var reported = new System.Collections.Generic.List<bool>();
            client.OnConnectionToServer += reported.Add;
            GameClient.cfg.Port = 1;
            client.Connection();
            Until(() => reported.Count == 1);
            Assert.False(reported[0]);
            var dialog = Object.FindObjectOfType<MessageDialog>();
            Assert.Equal("Connection lost", dialog.title.text);
            Assert.Equal("No connection to the server. Try again?", dialog.text.text);

            // Tapping OK retries with the real port, and the second report is true with the client
            // connected.
            server.Start();
            GameClient.cfg.Port = server.Port;
            Tap(dialog.ok);
            Until(() => reported.Count == 2);
            Assert.True(reported[1] && GameClient.isConnnected);
        }

        [Fact]
        public void RegistersAGuestAndLogsIn()
        {
            NewClient();
            // Empty login, password and name register a guest. The answer marks it logged in and
            // new, and its password matches the stored account.
            var guest = Register("", "", "");
            Assert.True(guest.GetBool("islogin") && guest.GetBool("new"));
            Assert.Equal(AccountOf(guest.GetUtfString("login")).Pass, guest.GetUtfString("pass"));

            // Logging in again with the guest's own credentials fills GameSettings.user1 and sets
            // isLogin and online.
            GameClient.LogOutUser();
            Assert.Equal(guest.GetUtfString("login"), LogIn(guest.GetUtfString("login"), guest.GetUtfString("pass")).GetUtfString("login"));
            Assert.True(GameClient.isLogin && GameSettings.online);
            Assert.Equal(guest.GetUtfString("login"), GameSettings.user1.login);
            GameClient.LogOutUser();
            Register("m_ann", "pw", "Ann");
            GameClient.LogOutUser();
            // A wrong password answers error "1", a login that does not exist error "3".
            Assert.Equal("1", LogIn("m_ann", "bad").GetUtfString("error"));
            Assert.Equal("3", LogIn("m_nobody", "pw").GetUtfString("error"));
        }

        SFSObject LogIn(string login, string pass)
        {
            SFSObject answer = null;
            // The callback is set before Login so the answer cannot arrive unseen. It keeps the
            // whole answer, success or error, for the caller to inspect.
            client.OnLoginAction = a => answer = a;
            GameClient.Login(login, pass);
            Until(() => answer != null);
            return answer;
        }

        [Fact]
        public void LoadMeBringsTheProfile()
        {
            NewClient();
            // The profile photo is a 4 by 3 PNG, so after LoadMe the icon is 4 wide and urlIco
            // holds the login.
            Register(photo: Png(4, 3));
            bool received = false;
            client.OnReciveMe += () => received = true;
            GameClient.LoadMe();
            Until(() => received);
            Assert.Equal("Ann", GameSettings.user1.name);
            Assert.Equal(4, GameSettings.user1.ico.texture.width);
            Assert.Equal("m_ann", GameSettings.user1.urlIco);
        }

        [Fact]
        public void SaveDataIsKeptSentAndConfirmed()
        {
            NewClient(connect: false);
            // Offline, removing 30 and adding 50 queue two save actions. They outlive the
            // destroyed client, and the local balance 100 - 30 + 50 = 120 is kept.
            GameSettings.money = 100;
            GameSettings.RemoveMoney(30);
            GameSettings.AddMoney(50);
            Object.Destroy(client.gameObject);
            NewClient();
            Assert.Equal(2, GameClient.ActionSaveList.Count);
            Assert.Equal(120, GameSettings.money);

            // After login the queue drains and the server applies the same changes to the new
            // account, -30 + 50 = 20.
            Register();
            Until(() => GameClient.ActionSaveList.Count == 0);
            Assert.Equal(20, AccountOf("m_ann").Save.GetInt("coins"));
            // The server save is edited so a fetch brings back values the client did not send: a
            // skins list and 7 wins.
            AccountOf("m_ann").Save.PutUtfString("skins", "easy1;flags2;");
            AccountOf("m_ann").Save.PutInt("wins", 7);
            int received = 0;
            client.OnReciveDataSave += () => received++;
            // Two fetches in a row raise the callback once, and a further 0.2 s shows no late
            // second answer.
            GameClient.GetAllSaveData();
            GameClient.GetAllSaveData();
            Until(() => received == 1);
            EngineLoop.Run(0.2f);
            Assert.Equal(1, received);
            // The fetched 20 coins replace the local 120, and flags2 in the skins list sets
            // isBuy-flags2 to 1.
            Assert.Equal(20, GameSettings.money);
            Assert.Equal(7, GameSettings.user1.wins);
            Assert.Equal(1, PlayerPrefs.GetInt("isBuy-flags2"));
        }

        [Fact]
        public void GemsAreKeptSentAndConfirmed()
        {
            NewClient(connect: false);
            // Five gems set while offline queue one entry. A new client still holds it and sends
            // it after login, leaving 5 on both sides.
            GameClient.SetGems(5, true, false);
            Object.Destroy(client.gameObject);
            NewClient();
            Assert.Single(GameClient.ActionSaveListGems);
            Register();
            Until(() => GameClient.ActionSaveListGems.Count == 0);
            Assert.Equal(5, GameSettings.gems);
            Assert.Equal(5, AccountOf("m_ann").Gems);
        }

        [Fact]
        public void PrefsGoToTheServerAndComeBack()
        {
            NewClient();
            Register();
            // Each typed set queues one entry, four in all, and the queue empties once the server
            // has taken them.
            Prefs.SetInt("i", 7);
            Prefs.SetString("s", "text");
            Prefs.SetFloat("f", 1.5f);
            Prefs.SetBool("b", true);
            Assert.Equal(4, Prefs.Instance.prefs.Count);
            Until(() => Prefs.Instance.prefs.Count == 0);

            // With local prefs wiped, GetPref restores each value with its type, and applying them
            // queues nothing new.
            PlayerPrefs.DeleteAll();
            bool applied = false;
            client.OnGetPref += () => applied = true;
            client.GetPref();
            Until(() => applied);
            Assert.Equal(7, PlayerPrefs.GetInt("i"));
            Assert.Equal("text", PlayerPrefs.GetString("s"));
            Assert.Equal(1.5f, PlayerPrefs.GetFloat("f"));
            Assert.True(Prefs.GetBool("b"));
            Assert.Empty(Prefs.Instance.prefs);
        }

        [Fact]
        public void ChampionshipAnswersReachGameSettings()
        {
            NewClient();
            Register();
            SFSObject started = null, score = null, result = null, online = null, pushed = null;
            (client.OnStartChamp, client.OnGetScore, client.OnGetChampResult) = (a => started = a, a => score = a, a => result = a);
            (client.OnGetChampOnlineResult, client.OnPushButtonChamp) = (a => online = a, a => pushed = a);
            // Starting championship 1 for RU makes the player a member.
            GameClient.StartChamp(1, "RU");
            Until(() => started != null);
            Assert.True(GameSettings.isMemberChamp);
            // A score of 30 with the third argument false is added. The time to the end then falls
            // within a minute below seven days less 1800 s.
            GameClient.SetScoreChamp(30, true, false);
            Until(() => GameSettings.score == 30);
            Assert.InRange(GameSettings.secondTimeToEndChamp, 7 * 86400 - 1800 - 60, 7 * 86400 - 1800);
            // The same call with the third argument true takes 10 away, 30 - 10 = 20.
            GameClient.SetScoreChamp(10, true, true);
            Until(() => GameSettings.score == 20);
            GameClient.GetScoreChamp(0);
            Until(() => score != null);
            Assert.Equal((1000, "RU", 1), (GameSettings.jackpotChamp, GameSettings.country, GameSettings.champID));
            GameClient.getRaitingChamp();
            Until(() => result != null);
            Assert.Equal("m_ann", ((SFSObject)result.GetSFSArray("users").Cast<SFSObject>().First()).GetUtfString("login"));
            // The two-player rating and the online rating both answer through
            // OnGetChampOnlineResult, so online is cleared between them.
            GameClient.getRaitingChamp2V(1);
            Until(() => online != null);
            online = null;
            GameClient.getRaitingChampOnline();
            Until(() => online != null);
            GameClient.PushButtonChamp(2);
            Until(() => pushed != null);
            Assert.Equal(2, pushed.GetInt("buttonId"));
        }

        [Fact]
        public void ChatReachesEveryPlayer()
        {
            NewClient();
            Register();
            // A second account, logged in and driven by the test, shows the message reaches other
            // players.
            var bob = Opponent.LogIn(server, "m_bob", "Bob");
            (GameSettings.level_exp, GameSettings.like, GameSettings.money) = (4, 9, 500);
            GameClient.SendToChat("hello", "7");
            Until(() => Chat.messages.Count == 1);
            var message = Chat.messages[0];
            Assert.Equal(("7", "hello", "m_ann", "Ann", 4, 9, true), (message.id, message.text, message.login, message.name, message.level, message.likes, message.isBid));
            Assert.Equal("hello", ((SFSObject)bob.Wait(SFSEvent.EXTENSION_RESPONSE, "sendToChat").Params["params"]).GetUtfString("text"));
        }

        [Fact]
        public void PlayersAndPhotos()
        {
            NewClient();
            // The local account registers with an empty photo, which later caches as null; the
            // other account has a 2 by 2 PNG.
            Register(photo: new byte[0]);
            var bob = Opponent.LogIn(server, "m_bob", "Bob", Png(2, 2));
            SFSObject found = null, stat = null;
            bool online = false;
            (client.OnFindUsers, client.OnGetUserStat, client.OnGetUsersOnline) = (a => found = a, a => stat = a, () => online = true);
            // GetUsers lists both accounts. GetUsersOnline for only the other login leaves one
            // entry, marked online.
            GameClient.GetUsers();
            Until(() => GameClient.UserList.Count == 2);
            Assert.Contains(GameClient.UserList, u => u.id == bob.me.Id && u.Name == "Bob");
            GameClient.GetUsersOnline(new[] { "m_bob" });
            Until(() => online);
            Assert.True(GameClient.UserList.Single().online);
            // A search by the fragment bo returns each user as an array, with the name at index 1.
            GameClient.FindFriendsLike("bo", 0);
            Until(() => found != null);
            Assert.Equal("Bob", found.GetSFSArray("users").GetSFSArray(0).GetUtfString(1));
            GameClient.GetUserStat("m_bob");
            Until(() => stat != null);
            Assert.Equal("Bob", stat.GetUtfString("name"));
            GameClient.GetUserPhoto("m_bob");
            Until(() => PhotoCache.photos.ContainsKey("m_bob"));
            Assert.Equal(2, PhotoCache.photos["m_bob"].texture.width);
            GameClient.LoadUserInfo("m_ann");
            Until(() => PhotoCache.photos.ContainsKey("m_ann"));
            Assert.Null(PhotoCache.photos["m_ann"]);
        }

        [Fact]
        public void ProfileChangesAndLikes()
        {
            NewClient();
            Register();
            // The symbols and punctuation in the new name are dropped, leaving Anna.
            GameClient.ChangeName("A;n:n<a>(-+*,/\\|)");
            GameClient.ChangePhoto(new Texture2D(3, 2));
            // The wait is only for the last answer, the stored like; the checks on name, photo and
            // game stat rely on the requests being handled in order.
            GameClient.AddLikeToUser("m_ann");
            GameClient.AddGameStat("m_bob", 3, 100, "blitz", false, "3:1");
            GameClient.GetLike();
            Until(() => PlayerPrefs.GetInt("like") == 1);
            var ann = AccountOf("m_ann");
            Assert.Equal("Anna", ann.Name);
            var photo = new Texture2D(1, 1);
            Assert.True(photo.LoadImage(ann.Photo));
            Assert.Equal(3, photo.width);
            Assert.Equal("3:1", ann.Games.Single().GetUtfString("scoreGame"));
            SFSObject location = null;
            client.OnLocation += a => location = a;
            GameClient.GetLocation();
            Until(() => location != null);
            Assert.Equal("RU", location.GetUtfString("iso"));
        }

        [Fact]
        public void PingShowsTheRoundTrip()
        {
            NewClient();
            Register();
            // After 255 frames the ping text reads "Ping: " followed by the round trip and " ms".
            Frames(255);
            Until(() => client.pingText.text.StartsWith("Ping: "));
            Assert.EndsWith(" ms", client.pingText.text);
        }

        [Fact]
        public void ReconnectsAndLogsInAgainWhenTheConnectionIsLost()
        {
            NewClient();
            Register();
            // The stored login and password let the client log in again by itself once the server
            // is back.
            PlayerPrefs.SetString("loginto", "m_ann");
            PlayerPrefs.SetString("passto", "pw");
            bool again = false;
            client.OnLoginAction = a => again = a.GetBool("islogin");
            server.Stop();
            server.Start();
            // The drop first shows the connection alert and clears online; within the longer wait
            // the login answer and online return.
            Until(() => !GameSettings.online);
            Assert.Contains("Connection: Connection lost(Disconnect)", NPBinding.UI.alerts);
            Until(() => again && GameSettings.online, 4);
        }

        [Fact]
        public void VkLevelFeedGoesToItsAddress()
        {
            NewClient(connect: false);
            // User id 42 and level 3 both go into the query of the level feed request.
            com.playGenesis.VkUnityPlugin.VkApi.currentToken.user_id = "42";
            GameSettings.level_exp = 3;
            int answered = served;
            // Proxied answers the client's web request with ok. Served counts answered requests,
            // so waiting for it to grow shows this one arrived.
            Proxied("ok", () =>
            {
                client.StartCoroutine(client.vkLevelLenta());
                Until(() => served > answered);
            });
            Assert.Contains("GET http://203.0.113.4/vkfootball.php?user_id=42&level=3 HTTP/1.1", requests);
        }
    }
}
