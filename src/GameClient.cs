/*
 * Keeps the game connected to a multiplayer server through the Sfs2X client and handles everything
 * that goes over that link: login and registration, matchmaking and invitations, in-match data
 * packets, championship and chat calls, and saving player progress. Start builds the connection
 * config and registers event handlers. Connection rebuilds the client and connects. FixedUpdate
 * pumps queued server events, so every handler runs on Unity's main thread; it also resends
 * unacknowledged match packets and queued save operations every 3 seconds. onExensionResponse
 * routes each server reply by its cmd string into GameSettings, Prefs or the public Action
 * callbacks. Nearly all state is static so other scripts can call in directly, which means Start
 * must run before any of those calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Core;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using System;
using VoxelBusters.NativePlugins;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using Sfs2X.Requests.Buddylist;
using Sfs2X.Entities.Invitation;
using Sfs2X.Requests.Game;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Advertisements;
/// <summary>
/// Single persistent component: Awake keeps it across scene loads and Start publishes it as
/// Instance and GameSettings.fox, so there is one client for the whole session.
/// </summary>
public class GameClient : MonoBehaviour
{
    /// <summary>
    /// Target of the cast in the getUsersId branch of onExensionResponse, where the reply's class
    /// object is read back as this type.
    /// </summary>
    public class users
    {
        public User user;
    }
    /// <summary>
    /// One row of UserList. getUsers replies fill id and Name from array slots 0 and 1;
    /// getUsersOnline replies also fill online from slot 2.
    /// </summary>
    public struct Users
    {
        public int id;
        public string Name;
        public bool online;
        public byte[] photo;
    }
    /// <summary>
    /// Assigned in Start, not Awake, so it is null until the first frame has started.
    /// </summary>
    public static GameClient Instance;
    /// <summary>
    /// Created in Start and replaced by every Connection call. The static methods test it for null
    /// before use, because it does not exist until Start has run.
    /// </summary>
    private static SmartFox smartFox;
    [SerializeField]
    public int AddLayer = 0;
    public static string zone;
    public string server;

    /// <summary>
    /// Ids of incoming match packets already handed to stream. The onUserVarsUpdate overloads drop
    /// any packet whose id is listed here and trim the list from the front once it passes 25
    /// entries. RandGame and ResetSendList clear it.
    /// </summary>
    public static List<int> packIds = new List<int>();


    /// <summary>
    /// Outgoing match packets keyed by sequence number. Each one stays here until the peer
    /// acknowledges it, and FixedUpdate resends the entry keyed by numberPackSend until that
    /// happens.
    /// </summary>
    public static Dictionary<int, SFSObject> packetsToSend = new Dictionary<int, SFSObject>();
    /// <summary>
    /// Sequence numbers of incoming packets already processed, so a resent packet gets acknowledged
    /// again but not applied twice. Only ResetSendList empties it.
    /// </summary>
    public static List<int> numbersPackList = new List<int>();
    public static string userName;
    public static string roomName;
    /// <summary>
    /// Receives incoming packet data and room status changes. SetStreemState does nothing while
    /// this is null, but the onUserVarsUpdate overloads call it directly, so it must be set before
    /// match data arrives.
    /// </summary>
    public static streaming stream;
    /// <summary>
    /// Last non-zero layer passed to RandGame. A later call with layer 0, and RepeatRandGame after
    /// a join error, reuse it.
    /// </summary>
    public static int oldlayer = 0;
    public static int conCount = 0;
    private float pingTime = 0;
    public Text pingText;
    public Text roomText;
    /// <summary>
    /// Set by the createdRoom reply just before the join request. Join compares it with "found" and
    /// "create" when the join completes.
    /// </summary>
    public static string state;

    public static List<string> spacks;
    /// <summary>
    /// Id stamped on every outgoing packet for the receiver's duplicate check. ResetSendList leaves
    /// it alone, so it keeps rising across matches while numberPack restarts at 0.
    /// </summary>
    public static int packId = 0;

    /// <summary>
    /// Set by onConnection and cleared when the connection is lost. Ping, GetLike, SendPref and
    /// GetPref all require it.
    /// </summary>
    public static bool isConnnected;
    /// <summary>
    /// Stays true across a lost connection, which is how onConnection knows to log in again after a
    /// reconnect. Only LogOutUser clears it.
    /// </summary>
    public static bool isLogin;
    public static bool isLoginLoad;
    public static List<Users> UserList;
    /// <summary>
    /// Copied from the inspector field isForecGuest in Start, so other scripts can read it
    /// statically.
    /// </summary>
    public static bool forceGuest;
    public bool isForecGuest;
    public static ConfigData cfg;
    public static bool isLoginUser;
    public static string loginUser;
    public static string passUser;
    public static string inviteID;
    public static string friendinviteID;
    public static string myInviteID;
    /// <summary>
    /// The invitation last shown or refused. ResInvite answers this object, so a second invitation
    /// that arrives while the dialog is open replaces the reference the dialog will reply to.
    /// </summary>
    public static Sfs2X.Entities.Invitation.Invitation currentInvitation;
    /// <summary>
    /// When true, Connection connects to LocalIP and ignores both server and GameSettings.sip.
    /// </summary>
    public bool isLocalTest;
    public string LocalIP;

    /// <summary>
    /// Round-trip times in milliseconds from the ping replies. The ping handler keeps at most the
    /// newest 30.
    /// </summary>
    public List<float> pings;
    /// <summary>
    /// Sequence number the next Send call will use as both the packet's "number" and its key in
    /// packetsToSend.
    /// </summary>
    public static int numberPack;
    /// <summary>
    /// Earliest Time.time at which FixedUpdate may send the next packet. Sending pushes it 3
    /// seconds ahead; an acknowledgement sets it to the current time, so the following packet goes
    /// out on the next physics tick.
    /// </summary>
    public static float numberTimeToSend;
    /// <summary>
    /// Seconds left until the next send or resend is allowed. FixedUpdate recomputes it every tick
    /// and it is negative once the wait has passed.
    /// </summary>
    public static float timeToTimeOut;
    /// <summary>
    /// Count of packets the peer has acknowledged. It doubles as the key of the next packet
    /// FixedUpdate sends, so packets go out one at a time in number order, starting from 0 after
    /// ResetSendList.
    /// </summary>
    public static int numberPackSend;
    /// <summary>
    /// Time.time of the last packet FixedUpdate sent. The acknowledgement handler subtracts it to
    /// get timePing2Player.
    /// </summary>
    private static float timePing2Player_;
    public static float timePing2Player;
    /// <summary>
    /// Time.time of the last "update" message of either kind. FixedUpdate turns it into
    /// timeLastSyncPack, the seconds since the peer was last heard from.
    /// </summary>
    private static float timeLastSyncPack_;
    public static float timeLastSyncPack;
    /// <summary>
    /// Set while an invitation dialog is open, so further invitations are refused automatically
    /// instead of stacking dialogs. ResInvite clears it.
    /// </summary>
    public static bool isInvatedWIndow;

    /// <summary>
    /// Every callback starts as an empty lambda, so the handlers can invoke them without a null
    /// check even when no other script has subscribed. OnLoginAction gets either a "login"=false
    /// object with "error" or an "islogin"=true object built by onLogin.
    /// </summary>
    public Action<SFSObject> OnLoginAction = (a) => { };
    public Action OnReciveMe = () => { };
    public Action OnReciveDataSave = () => { };
    public Action<bool> OnConnectionToServer = (a) => { };
    public Action OnGetUsersOnline = () => { };
    public Action<SFSObject> OnGetUserStat = (a) => { };
    public Action<SFSObject> OnGetScore = (a) => { };
    public Action<SFSObject> OnStartChamp = (a) => { };
    public Action<SFSObject> OnFindUsers = (a) => { };
    public Action<SFSObject> OnGetChampResult = (a) => { };
    public Action<SFSObject> OnGetChampOnlineResult = (a) => { };
    public Action<SFSObject> OnPushButtonChamp = (a) => { };
    public Action<SFSObject> OnGetLidersChampOfEnd = (a) => { };
    public Action<SFSObject> OnLocation = (a) => { };
    public Action OnGetPref = () => { };

	// Use this for initialization
	void Awake () 
    {
        // Without this the client, its event listeners and its static state would be lost whenever
        // a scene such as "game" loads.
        DontDestroyOnLoad(gameObject);

        GameSettings.LoadUserStat();
        pings = new List<float>();
        // The lists are created before the restore so the Add and Remove helpers work even when
        // nothing was saved.
        ActionSaveList = new List<SFSObject>();
        ActionSaveListJson = new List<byte[]>();

        //------------ Запоминаем операции с деньгами
        ActionSaveListGems = new List<SFSObject>();
        ActionSaveListJsonGems = new List<byte[]>();

        // The PlayerPrefs value is an XML-serialized list of byte arrays, each the binary form of
        // one queued save operation. An empty value means there is nothing to restore and the list
        // stays empty.
        string saved = PlayerPrefs.GetString("ActionSaveListBinary");
        if (saved.Length > 0)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<byte[]>));
            XmlTextReader reader = new XmlTextReader(new StringReader(saved));
            // With no resolver the reader does not fetch external DTDs or entities while parsing
            // the stored text.
            reader.XmlResolver = null;
            ActionSaveListJson = serializer.Deserialize(reader) as List<byte[]>;
        }
        print("В экшен листе: " + ActionSaveListJson.Count + " операций");
        // Rebuilds the SFSObjects from their bytes in the saved order, so operations that were not
        // confirmed before the app closed are sent again by FixedUpdate.
        foreach (byte[] bytes in ActionSaveListJson)
        {
            ByteArray byteArray = new ByteArray(bytes);
            SFSObject sfso = SFSObject.NewFromBinaryData(byteArray);
            ActionSaveList.Add(sfso);
        }

        // Same restore for the separate gems queue under its own key, so the two queues never mix.
        saved = PlayerPrefs.GetString("ActionSaveListBinaryGems");
        if (saved.Length > 0)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<byte[]>));
            XmlTextReader reader = new XmlTextReader(new StringReader(saved));
            reader.XmlResolver = null;
            ActionSaveListJsonGems = serializer.Deserialize(reader) as List<byte[]>;
        }
        print("В экшен листе Gems: " + ActionSaveListJsonGems.Count + " операций");
        foreach (byte[] bytes in ActionSaveListJsonGems)
        {
            ByteArray byteArray = new ByteArray(bytes);
            SFSObject sfso = SFSObject.NewFromBinaryData(byteArray);
            ActionSaveListGems.Add(sfso);
        }
	}

    /// <summary>
    /// Writes the byte mirror as XML into PlayerPrefs. XmlSerializer stores each byte array as
    /// base64 text, which the reader in Awake turns back into bytes.
    /// </summary>
    private static void SaveActionSaveList()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(List<byte[]>));
        StringWriter textWriter = new StringWriter();
        serializer.Serialize(textWriter, ActionSaveListJson);
        PlayerPrefs.SetString("ActionSaveListBinary", textWriter.ToString());
    }

    /// <summary>
    /// Appends the operation, then rebuilds the whole byte mirror from the list so the stored copy
    /// always matches the list in content and order, and persists it right away. Before Awake has
    /// created the lists, the call does nothing.
    /// </summary>
    public static void AddToActionSaveList(SFSObject item)
    {
        if (ActionSaveList != null && ActionSaveListJson != null)
        {
            ActionSaveList.Add(item);
            ActionSaveListJson.Clear();
            foreach (SFSObject sfso in ActionSaveList)
            {
                ActionSaveListJson.Add(sfso.ToBinary().Bytes);
            }
            SaveActionSaveList();
        }
    }

    /// <summary>
    /// Removes the given object, rebuilds the mirror and persists it. Unlike the add path there is
    /// no null check, so Awake must already have run.
    /// </summary>
    public static void RemoveToActionSaveList(SFSObject item)
    {
        ActionSaveList.Remove(item);
        ActionSaveListJson.Clear();
        foreach (SFSObject sfso in ActionSaveList)
        {
            ActionSaveListJson.Add(sfso.ToBinary().Bytes);
        }
        SaveActionSaveList();
    }

    /// <summary>
    /// Gems counterpart of SaveActionSaveList, stored under its own PlayerPrefs key.
    /// </summary>
    private static void SaveActionSaveListGems()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(List<byte[]>));
        StringWriter textWriter = new StringWriter();
        serializer.Serialize(textWriter, ActionSaveListJsonGems);
        PlayerPrefs.SetString("ActionSaveListBinaryGems", textWriter.ToString());
    }

    /// <summary>
    /// Gems counterpart of AddToActionSaveList. SetGems is the caller, and FixedUpdate sends the
    /// head of this queue.
    /// </summary>
    public static void AddToActionSaveListGems(SFSObject item)
    {
        if (ActionSaveListGems != null && ActionSaveListJsonGems != null)
        {
            ActionSaveListGems.Add(item);
            ActionSaveListJsonGems.Clear();
            foreach (SFSObject sfso in ActionSaveListGems)
            {
                ActionSaveListJsonGems.Add(sfso.ToBinary().Bytes);
            }
            SaveActionSaveListGems();
        }
    }

    /// <summary>
    /// Gems counterpart of RemoveToActionSaveList, called when a getGems reply confirms an
    /// operation or when SendGemsData sends one directly.
    /// </summary>
    public static void RemoveToActionSaveListGems(SFSObject item)
    {
        ActionSaveListGems.Remove(item);
        ActionSaveListJsonGems.Clear();
        foreach (SFSObject sfso in ActionSaveListGems)
        {
            ActionSaveListJsonGems.Add(sfso.ToBinary().Bytes);
        }
        SaveActionSaveListGems();
    }

	// Use this for initialization
	void Start () {
        // Runs after every Awake, so the data created here exists before other scripts' Start
        // methods call the static API only if their order allows it. Everything in this method
        // assumes it runs once per session.
        forceGuest = isForecGuest;
        UserList = new List<Users>();
        packIds = new List<int>();
        spacks = new List<string>();
	    cfg = new ConfigData();
	    int port = 9933; 

        zone = "MiniHockey";

        // The inspector value is the default host; Connection may later replace it with
        // GameSettings.sip or LocalIP.
        cfg.Host = server;
	    cfg.Port = port;
	    cfg.Zone = zone;

	    smartFox = new SmartFox();
	    // In thread-safe mode the client queues its events instead of raising them on its network
	    // thread, and they are delivered when ProcessEvents is called from FixedUpdate.
	    smartFox.ThreadSafeMode = true;

	    // This list must stay identical to the one in Connection, which re-registers the same
	    // handlers on each new client.
	    smartFox.AddEventListener(SFSEvent.CONNECTION, onConnection);
	    smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, onConnectionLost);
	    smartFox.AddEventListener(SFSEvent.LOGIN, onLogin);
	    smartFox.AddEventListener(SFSEvent.LOGIN_ERROR, onErrorLogin);
	    smartFox.AddEventListener(SFSEvent.ROOM_JOIN, Join);
	    smartFox.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, JoinError);
	    smartFox.AddEventListener(SFSEvent.ROOM_ADD, Create);
	    smartFox.AddEventListener(SFSEvent.ROOM_CREATION_ERROR, CreateError);
        smartFox.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        smartFox.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);

        //user vars
        smartFox.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, onUserVarsUpdate);

	    smartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, onExensionResponse);

        smartFox.AddEventListener(SFSEvent.INVITATION_REPLY, onInvitationReply);
        smartFox.AddEventListener(SFSEvent.INVITATION, onInvitation);
        // Sends a ping every 5 seconds, starting 5 seconds after Start. Ping itself skips the send
        // unless the client is connected, logged in and online.
        InvokeRepeating("Ping", 5, 5);

        // Registered only after the client and config exist, so anything that reaches the
        // component through these references finds a usable client.
        GameSettings.fox = GetComponent<GameClient>();
        Instance = this;
	}
	
    /// <summary>
    /// Tears down the current client completely (disconnect, drop listeners) and builds a fresh one
    /// with the same handlers, so no events from the old connection reach this component. Start
    /// must have run first, since it dereferences smartFox and cfg.
    /// </summary>
    public void Connection()
    {
        smartFox.Disconnect();
        smartFox.RemoveAllEventListeners();
        smartFox = new SmartFox();
        smartFox.ThreadSafeMode = true;
        smartFox.AddEventListener(SFSEvent.CONNECTION, onConnection);
        smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, onConnectionLost);
        smartFox.AddEventListener(SFSEvent.LOGIN, onLogin);
        smartFox.AddEventListener(SFSEvent.LOGIN_ERROR, onErrorLogin);
        smartFox.AddEventListener(SFSEvent.ROOM_JOIN, Join);
        smartFox.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, JoinError);
        smartFox.AddEventListener(SFSEvent.ROOM_ADD, Create);
        smartFox.AddEventListener(SFSEvent.ROOM_CREATION_ERROR, CreateError);
        smartFox.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        smartFox.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);

        //user vars
        smartFox.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, onUserVarsUpdate);

        smartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, onExensionResponse);

        smartFox.AddEventListener(SFSEvent.INVITATION_REPLY, onInvitationReply);
        smartFox.AddEventListener(SFSEvent.INVITATION, onInvitation);

        // The host is chosen in order: the inspector server from Start, then GameSettings.sip when
        // isSip is set, then LocalIP when isLocalTest is set, with the last match winning. Since
        // cfg is shared, the chosen host stays in cfg for later calls.
        if (GameSettings.isSip)
        {
            if (cfg.Host != GameSettings.sip)
            {
                cfg.Host = GameSettings.sip;
            }
        }

        if (isLocalTest)
        {
            cfg.Host = LocalIP;
        }

        // The outcome arrives later as a CONNECTION event, handled by onConnection.
        smartFox.Connect(cfg);        
    }

    /// <summary>
    /// Clears the local login flags before sending the request, so Ping and the save-queue sync
    /// stop at once. It also means a later reconnect will not log in again on its own.
    /// </summary>
    public static void LogOutUser()
    {
        GameSettings.online = false;
        isLogin = false;
        smartFox.Send(new LogoutRequest());
    }

    /// <summary>
    /// Sends the search text and paging offset. Any findUsers reply is forwarded unchanged to
    /// OnFindUsers by onExensionResponse.
    /// </summary>
    public static void FindFriendsLike(string likename, int offset)
    {
        SFSObject sfso;
        sfso = new SFSObject();
        sfso.PutUtfString("likename", likename);
        sfso.PutInt("offset", offset);
        smartFox.Send(new ExtensionRequest("findusers", sfso));
    }

    /// <summary>
    /// Only works while online. It sends an invitation that carries a fresh room name, moves this
    /// player into that room through InviteGame and switches to the game scene without waiting for
    /// the answer. A refusal later reaches the stream through onInvitationReply.
    /// </summary>
    public static void SendInvite(int id, gameModes.emodes type = gameModes.emodes.friend)
    {
        if (GameSettings.online && smartFox != null)
        {
            // Room name built from the login plus two random numbers from 0 to 99; for login "bob"
            // with draws 7 and 42 it becomes "invitebob742". The invitee reads it from the
            // invitation params, so both players end up asking for the same room.
            inviteID = "invite" + GameSettings.user1.login + UnityEngine.Random.Range(0, 100) + UnityEngine.Random.Range(0, 100);

            myInviteID = inviteID;

            // Only the user id is filled in; the name is left empty.
            SFSUser nUser = new SFSUser(id, string.Empty);
            SFSObject sfso = new SFSObject();
            sfso.PutUtfString("name", GameSettings.user1.name);
            sfso.PutUtfString("roomName", inviteID);
            sfso.PutUtfString("gameMode", type.ToString());

            // The 20 is the time, in seconds, the invitee has to answer. The params object is what
            // onInvitation reads on the other client.
            smartFox.Send(new InviteUsersRequest(new List<object>() {nUser},20, sfso));

            LeaveRoom();

            // These mode settings match the ones onInvitation applies on the invitee's side, so
            // both clients play worlchamp or blitzBids with the same bid, goal limit and noFind
            // values.
            GameSettings.mode = type;
            GameSettings.noFind = false;
            if (GameSettings.mode == gameModes.emodes.worlchamp)
            {
                GameSettings.bidScore = 10;
                GameSettings.bid = 0;
                GameSettings.maxGoals = 3;
                GameSettings.noFind = true;
            }

            if (GameSettings.mode == gameModes.emodes.blitzBids)
            {
                GameSettings.noFind = true;
            }

            Application.LoadLevel("game");

            InviteGame(inviteID);
        }
    }

	/// <summary>
	/// Returns the list as it is now, not the reply to this request. UserList is replaced later,
	/// when the getUsers reply is handled in onExensionResponse.
	/// </summary>
	public static List<Users> GetUsers ()
	{		
        SFSObject sfso = new SFSObject();
        smartFox.Send(new ExtensionRequest("getUsers", sfso));
	    return UserList;
	}

    /// <summary>
    /// The reply lands in UserList with each user's online flag, and then OnGetUsersOnline fires.
    /// </summary>
    public static void GetUsersOnline(string[] users)
    {
        SFSObject sfso = new SFSObject();
        sfso.PutUtfStringArray("users", users);
        smartFox.Send(new ExtensionRequest("getUsersOnline", sfso));
    }

    /// <summary>
    /// Saves the send time so the ping branch of onExensionResponse can measure the round trip. A
    /// reply that arrives after the next ping has been sent is measured against the newer time.
    /// </summary>
    void Ping()
    {
        if (isConnnected && isLogin && GameSettings.online)
        {
            pingTime = Time.time;
            SFSObject sfso = new SFSObject();
            smartFox.Send(new ExtensionRequest("ping", sfso));
        }
    }

    void onInvitationError(BaseEvent evt)
    {        
    }
    /// <summary>
    /// Sets up the game mode from the invitation before asking the player, so GameSettings is ready
    /// if they accept. When "gameMode" is missing the mode defaults to friend; an unknown mode
    /// string leaves GameSettings.mode unchanged.
    /// </summary>
    void onInvitation(BaseEvent evt)
    {
        currentInvitation = (Sfs2X.Entities.Invitation.Invitation)evt.Params["invitation"];
        inviteID = currentInvitation.Params.GetUtfString("roomName");
        string name = currentInvitation.Params.GetUtfString("name");
        string gameMode = gameModes.emodes.friend.ToString();
        if (currentInvitation.Params.ContainsKey("gameMode"))
            gameMode = currentInvitation.Params.GetUtfString("gameMode");
        if (gameMode == gameModes.emodes.worlchamp.ToString())
        {
            GameSettings.mode = gameModes.emodes.worlchamp;
            GameSettings.bidScore = 10;
            GameSettings.bid = 0;
            GameSettings.maxGoals = 3;
            GameSettings.noFind = true;
        }
        if (gameMode == gameModes.emodes.friend.ToString())
        {
            GameSettings.mode = gameModes.emodes.friend;
            GameSettings.noFind = false;
        }

        if (gameMode == gameModes.emodes.blitzBids.ToString())
        {
            GameSettings.mode = gameModes.emodes.blitzBids;
            GameSettings.noFind = true;
        }

        print("Invatation on: " + name);
        // The dialog appears only outside the "game" scene and only when no invitation dialog is
        // open. In every other case the invitation is refused at once, so the inviter is not left
        // waiting.
        if (Application.loadedLevelName != "game" && !isInvatedWIndow)
        {
            isInvatedWIndow = true;
            GameObject inviteWin = Instantiate(Resources.Load("yesno"), Vector3.zero, Quaternion.identity) as GameObject;
            MessageDialog winScr = inviteWin.GetComponent<MessageDialog>();
            winScr.OnResult += ResInvite;
            winScr.SetWin(Localization.get("invitation"), "<color=red>" + name + "</color>\n" + Localization.get("invitationfull"));

        }
        else
        {
            print("Auto cancel Invatation");
            smartFox.Send(new InvitationReplyRequest(currentInvitation, InvitationReply.REFUSE));
        }
    }

    /// <summary>
    /// Clears the dialog flag for every result. Only ok and no send a reply; any other result
    /// leaves the invitation unanswered.
    /// </summary>
    void ResInvite(MessageDialog.eresult res)
    {
        isInvatedWIndow = false;
        if (res == MessageDialog.eresult.ok)
        {
            // Accepting means leaving the current room, loading the game scene and joining the
            // room named in the invitation through InviteGame, the same steps SendInvite takes on
            // the inviter's side.
            smartFox.Send(new InvitationReplyRequest(currentInvitation, InvitationReply.ACCEPT));      
            LeaveRoom();
            GameSettings.cliclLock = false;
            Application.LoadLevel("game");

            InviteGame(inviteID);
        }
        if (res == MessageDialog.eresult.no)
        {
            // The mode is reset so the settings onInvitation applied do not carry over into the
            // next game.
            GameSettings.mode = gameModes.emodes.none;
            smartFox.Send(new InvitationReplyRequest(currentInvitation, InvitationReply.REFUSE));
        }
    }

    /// <summary>
    /// Runs on the inviter's side. An acceptance only logs, because the inviter is already waiting
    /// in the room; a refusal tells the stream the room is canceled.
    /// </summary>
    void onInvitationReply(BaseEvent evt)
    {        
        if ((InvitationReply)evt.Params["reply"] == InvitationReply.ACCEPT)
        {
            print("Accept Invatation");
        }
        if ((InvitationReply)evt.Params["reply"] == InvitationReply.REFUSE)
        {
            SetStreemState(new GP_RTM_Room
            {
                status = GP_RTM_RoomStatus.GP_RTM_Room_CANCELED
            });
            print("Refuse Invatation");
        }
    }

    /// <summary>
    /// Leaves any current room, marks the stream as started, and asks the server extension to put
    /// this user into the named room. conCount is reset for the new attempt.
    /// </summary>
    public static void InviteGame(string roomName)
    {
        smartFox.Send(new LeaveRoomRequest());
        SetStreemState(new GP_RTM_Room
        {
            status = GP_RTM_RoomStatus.GP_RTM_Room_STARTED
        });
        SFSObject sfso;
        sfso = new SFSObject();
        sfso.PutUtfString("roomName", roomName);
        smartFox.Send(new ExtensionRequest("inviteGame", sfso));
        conCount = 0;
    }
        
    /// <summary>
    /// Parses a comma-separated list of decimal byte values after removing every "endofline"
    /// marker. Negative values are treated as signed bytes and shifted by 256, so "-1,2" gives
    /// {255, 2}. A null input, or one that is empty after the markers are removed, returns null. A
    /// non-numeric item makes Convert.ToInt32 throw, and a value outside -256..255 makes
    /// Convert.ToByte throw.
    /// </summary>
    public static byte[] ConvertStringToByteData(string data)
    {
        if (data == null)
            return null;
        data = data.Replace("endofline", string.Empty);
        if (data.Equals(string.Empty))
            return null;
        string[] s = data.Split(',');
        List<byte> lb = new List<byte>();
        foreach (var VARIABLE in s)
        {
            int buffer = Convert.ToInt32(VARIABLE);
            int nn = (buffer < 0) ? (256 + buffer) : buffer;
            lb.Add(Convert.ToByte(nn));
        }
        return lb.ToArray();
    }

    /// <summary>
    /// Writes each byte as an unsigned decimal with commas in between, so {255, 2} gives "255,2".
    /// ConvertStringToByteData reads this back to the same bytes. A null array throws.
    /// </summary>
    public static string ConvertByteDataToString(byte[] data)
    {
        StringBuilder sb = new StringBuilder(String.Empty);
        for (int i = 0; i < data.Length; i++)
        {
            if (i != 0)
                sb.Append(",");
            sb.Append(data[i]);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Requires a connection and a login; the reply's "Like" value is stored in Prefs under "like".
    /// </summary>
    public static void GetLike()
    {
        print("Запросили лайк");
        if (smartFox != null && isConnnected && isLogin)
        {
            smartFox.Send(new ExtensionRequest("GetLike", new SFSObject()));
        }
    }

    /// <summary>
    /// Central router for extension replies. Each cmd is checked by its own if rather than else-if,
    /// so exactly the matching block runs. Every handler reads its fields without checking they
    /// exist, so a reply that is missing a field throws out of this method.
    /// </summary>
    void onExensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        SFSObject a = (SFSObject)evt.Params["params"];

        // The server has chosen or created a match room. The state is saved before joining because
        // Join reads it when the join completes.
        if (cmd == "createdRoom")
        {
            roomName = a.GetUtfString("roomName");
            state = a.GetUtfString("state");
            smartFox.Send(new JoinRoomRequest(roomName));
            print(state);
        }
        if (cmd == "ping")
        {
            // Round trip in milliseconds. A ping sent at 10.000 and answered at 10.085 shows
            // "Ping: 85 ms"; the format drops the decimals.
            pingText.text = "Ping: " + ((Time.time - pingTime) * 1000).ToString("###0") + " ms";
            pings.Add((Time.time - pingTime) * 1000);
            // Keeps a rolling window of the 30 most recent samples by dropping the oldest.
            if (pings.Count > 30)
                pings.RemoveAt(0);
            if (pings.Count == 25)
            {
                float g = 0;
                foreach (var VARIABLE in pings)
                {
                    g += VARIABLE;
                }
                g = g / pings.Count;
            }
        }

        if (cmd == "getUsers")
        {            
            // Each entry is a two-item array of [id, name]. The list is cleared first, so it holds
            // only this reply's users.
            ISFSArray newUsers = a.GetSFSArray("users");            
            UserList.Clear();
            for (int i = 0; i < newUsers.Size(); i++)
            {
                ISFSArray newUser = newUsers.GetSFSArray(i);
                Users nUser = new Users();
                nUser.id = newUser.GetInt(0);
                nUser.Name = newUser.GetUtfString(1);
                UserList.Add(nUser);
            }
        }

        if (cmd == "getUsersId")
        {
            var cClass = a.GetClass("uesrClass");
            users aa = (users)cClass;
            print(aa.user.Name);
        }

        if (cmd == "update")
        {
            // isData true means a match packet from the peer; false means the peer acknowledging
            // one of ours. Both kinds share the "update" command.
            if (a.GetBool("isData"))
            {
                int number = a.GetInt("number");
                // A packet whose number was already seen is a resend and is not applied again.
                if (!numbersPackList.Contains(number))
                {
                    numbersPackList.Add(number);
                    if (!a.GetBool("isByte"))
                    {
                        onUserVarsUpdate(a.GetInt("id"),a.GetUtfString("data"));
                    }
                    else
                    {
                        onUserVarsUpdate(a.GetInt("id"), a.GetByteArray("data").Bytes);
                    }
                    
                }

                // Отправляем подтверждение
                SFSObject packResult = new SFSObject();
                packResult.PutInt("number", number);
                packResult.PutBool("isData", false);
                smartFox.Send(new ExtensionRequest("update", packResult, smartFox.RoomManager.GetJoinedRooms()[0]));                
            }
            else
            {
                // Acknowledgement of our own packet. Only the first one for a number counts: it
                // removes the packet, lets FixedUpdate send the next one immediately, records the
                // round trip and moves numberPackSend on to the next key. Later duplicates match
                // nothing and change nothing.
                int numberPack = a.GetInt("number");
                if (packetsToSend.ContainsKey(numberPack))
                {
                    packetsToSend.Remove(numberPack);
                    numberTimeToSend = Time.time;
                    timePing2Player = Time.time - timePing2Player_;
                    numberPackSend++;
                }
            }
            // Updated for every update message of either kind, so timeLastSyncPack measures
            // silence from the peer in general.
            timeLastSyncPack_ = Time.time;
        }

        if (cmd == "getMeInfo")
        {
            // When the server has no record, only a log line is written, but OnReciveMe still
            // fires so listeners are not left waiting.
            if (a.GetBool("find"))
            {
                string name = a.GetUtfString("name");
                if (a.GetByteArray("photo").Length > 0)
                {
                    // LoadImage resizes the 1x1 placeholder to the decoded image. If decoding
                    // fails, the player's current icon is kept.
                    Texture2D photo = new Texture2D(1, 1, TextureFormat.ARGB32, false);

                    if (ImageConversion.LoadImage(photo, a.GetByteArray("photo").Bytes))
                    {
                        GameSettings.user1.ico = GameSettings.CreateSpriteFromTexture(photo);
                    }
                }
                GameSettings.user1.name = name;
                // The urlIco field is filled from the reply's "login" value.
                GameSettings.user1.urlIco = a.GetUtfString("login");
            }
            else
                print("Data no exist in DataBase");
            OnReciveMe();
        }

        if (cmd == "UpdateSaveData")
        {
            if (a.ContainsKey("action"))
            {
                // The full server save is applied only once per session because of
                // isReciveDataSave. It overwrites local coins, hints, stats and experience with
                // the server's values and saves each of them locally.
                if (a.GetUtfString("action") == "getAll" && !isReciveDataSave)
                {
                    isReciveDataSave = true;
                    GameSettings.money = a.GetInt("coins");
                    GameSettings.SaveMoney();
                    GameSettings.numHints = a.GetInt("aims");
                    GameSettings.SaveHints();
                    GameSettings.user1.wins = a.GetInt("wins");
                    GameSettings.user1.fwins = a.GetInt("fwins");
                    GameSettings.user1.countgames = a.GetInt("countgames");
                    GameSettings.user1.goals = a.GetInt("goals");
                    GameSettings.user1.level = a.GetInt("level");
                    GameSettings.total_exp = a.GetInt("totalexp");
                    GameSettings.current_exp = a.GetInt("currentexp");
                    GameSettings.level_exp = a.GetInt("levelexp");
                    GameSettings.SaveStats();
                    GameSettings.SaveExp();
                    GameSettings.AddExp(0);
                    // Every skin name in the semicolon-separated list is marked as bought in
                    // PlayerPrefs; skins that are not listed are left as they are.
                    string[] skins = a.GetUtfString("skins").Split(';');
                    foreach (var VARIABLE in skins)
                    {
                        PlayerPrefs.SetInt("isBuy-" + VARIABLE, 1);
                    }
                    OnReciveDataSave();
                    // Marks that the server save has been loaded, after the callback has run.
                    isLoginLoad = true;
                    print("Recive Data Save");
                }

                // Confirms one queued save operation. When extId is false the server's stats are
                // also copied over the local ones. In both branches the queued entry with the same
                // packID is removed, and its timer is reset so FixedUpdate sends the next queued
                // entry on the following tick.
                if (a.GetUtfString("action") == "getOperationResult")
                {
                    if (!a.GetBool("extId"))
                    {
                        GameSettings.user1.wins = a.GetInt("wins");
                        GameSettings.user1.fwins = a.GetInt("fwins");
                        GameSettings.user1.countgames = a.GetInt("countgames");
                        GameSettings.user1.goals = a.GetInt("goals");
                        GameSettings.user1.level = a.GetInt("level");
                        GameSettings.total_exp = a.GetInt("totalexp");
                        GameSettings.current_exp = a.GetInt("currentexp");
                        GameSettings.level_exp = a.GetInt("levelexp");

                        GameSettings.SaveStats();
                        GameSettings.SaveExp();

                        if (a.ContainsKey("packID"))
                        {
                            int pack = a.GetInt("packID");

                            if (ActionSaveList.Count > 0)
                            {
                                SFSObject sfso = null;
                                // If more than one queued entry has this packID, the last match is
                                // the one removed.
                                foreach (SFSObject item in ActionSaveList)
                                {
                                    if (item.GetInt("packID") == pack)
                                    {
                                        sfso = item;
                                    }
                                }
                                if (sfso != null)
                                {
                                    print("Remove record: " + pack);
                                    RemoveToActionSaveList(sfso);
                                    syncTimeSyncData = Time.time;
                                }
                            }
                        }

                    }
                    else
                    {
                        int packe = a.GetInt("packID");
                        if (ActionSaveList.Count > 0)
                        {
                            SFSObject sfso = null;
                            foreach (SFSObject item in ActionSaveList)
                            {
                                if (item.GetInt("packID") == packe)
                                {
                                    sfso = item;
                                }
                            }
                            if (sfso != null)
                            {
                                print("Remove record: " + packe);
                                RemoveToActionSaveList(sfso);
                                syncTimeSyncData = Time.time;
                            }
                        }
                    }

                    // Coins and hints are not updated by this reply, so the log shows the local
                    // values.
                    print("Recive Opetation Money(" + GameSettings.money + ") Hints(" + GameSettings.numHints + ")");
                }
            }
        }

        if (cmd == "getGems")
        {
            // The server's gem count replaces the local one even when no queued operation matches
            // the packID.
            int gems = a.GetInt("count");

            GameSettings.gems = gems;
            GameSettings.SaveGems();

            int pack = a.GetInt("packID");

            // Removes the confirmed gems operation and resets the gems timer, so FixedUpdate sends
            // the next queued one without waiting 3 seconds.
            if (ActionSaveListGems.Count > 0)
            {
                SFSObject sfso = null;
                foreach (SFSObject item in ActionSaveListGems)
                {
                    if (item.GetInt("packID") == pack)
                    {
                        sfso = item;
                    }
                }
                if (sfso != null)
                {
                    print("Remove record Gems: " + pack);
                    RemoveToActionSaveListGems(sfso);
                    syncTimeSyncDataGems = Time.time;
                }
            }

            print("Recive Opetation Gems(" + GameSettings.gems + "): " + pack);
        }

        if (cmd == "getUserInfo")
        {
            // Fetches another player's profile. The decoded photo becomes user2's icon and is
            // cached by login. An empty photo caches null for that login; a photo that fails to
            // decode caches nothing.
            if (a.GetBool("find"))
            {
                string name = a.GetUtfString("name");
                string login = a.GetUtfString("login");
                if (a.GetByteArray("photo").Length > 0)
                {
                    Texture2D photo = new Texture2D(1, 1, TextureFormat.ARGB32, false);

                    if (ImageConversion.LoadImage(photo, a.GetByteArray("photo").Bytes))
                    {
                        GameSettings.user2.ico = GameSettings.CreateSpriteFromTexture(photo);
                        PhotoCache.AddPhoto(login, GameSettings.CreateSpriteFromTexture(photo));
                    }
                }
                else
                {
                    PhotoCache.AddPhoto(login, null);
                }



            }
            else
                print("Данных в базе нет");
        }

        if (cmd == "GetUserPhoto")
        {
            // Unlike getUserInfo, a photo that fails to decode caches null here, while an empty
            // photo caches nothing.
            string login = a.GetUtfString("login");
            if (a.GetByteArray("photo").Length > 0)
            {
                Texture2D photo = new Texture2D(1, 1, TextureFormat.ARGB32, false);

                if (ImageConversion.LoadImage(photo, a.GetByteArray("photo").Bytes))
                {
                    PhotoCache.AddPhoto(login, GameSettings.CreateSpriteFromTexture(photo));
                }
                else
                { PhotoCache.AddPhoto(login, null); }

            }
        }

        if (cmd == "active_room")
        {
            print("Room is Active");
            // Only an active flag of true reaches the stream, as EXPIRED; false changes nothing.
            if (a.GetBool("active"))
            {
                SetStreemState(new GP_RTM_Room
                {
                    status = GP_RTM_RoomStatus.GP_RTM_Room_EXPIRED
                });
            }
        }

        if (cmd == "getUsersOnline")
        {
            // Same layout as getUsers with a third slot for the online flag. The list is replaced,
            // then OnGetUsersOnline fires.
            ISFSArray newUsers = a.GetSFSArray("users");
            UserList.Clear();
            for (int i = 0; i < newUsers.Size(); i++)
            {
                ISFSArray newUser = newUsers.GetSFSArray(i);
                Users nUser = new Users();
                nUser.id = newUser.GetInt(0);
                nUser.Name = newUser.GetUtfString(1);
                nUser.online = newUser.GetBool(2);
                UserList.Add(nUser);
            }
            OnGetUsersOnline();
        }

        if(cmd == "findUsers")
        {
            OnFindUsers(a);
        }

        // Takes the score, end time and champ id the same way as getChampScore, but skips
        // membership and jackpot and fires no callback.
        if (cmd == "setChampScore")
        {
            GameSettings.score = a.GetInt("score");
            GameSettings.secondTimeToEndChamp = a.GetSFSObject("time").GetInt("seconds")-1800;
            GameSettings.champID = a.GetSFSObject("time").GetInt("id");
            print("Score: " + GameSettings.score);            
        }

        if (cmd == "getChampScore")
        {
            GameSettings.score = a.GetInt("score");
            GameSettings.secondTimeToEndChamp = a.GetSFSObject("time").GetInt("seconds") - 1800;
            GameSettings.champID = a.GetSFSObject("time").GetInt("id");
            GameSettings.isMemberChamp = a.GetBool("isMember");
            GameSettings.jackpotChamp = a.GetInt("jackpot");
            // Country is present only for members, so it is read only in that case; otherwise
            // GameSettings.country keeps its old value.
            if(GameSettings.isMemberChamp)
            {
                GameSettings.country = a.GetUtfString("country");
            }
            OnGetScore(a);
        }

        if (cmd == "startChamp")
        {
            GameSettings.score = a.GetInt("score");
            GameSettings.isMemberChamp = a.GetBool("isMember");
            OnStartChamp(a);
        }

        // The championship rating and leader replies below are forwarded unchanged. Both the
        // online and the V2 ratings go to the same OnGetChampOnlineResult callback.
        if (cmd == "getRaitingChamp")
        {
            OnGetChampResult(a);
        }

        if(cmd == "getRaitingChampOnline")
        {
            OnGetChampOnlineResult(a);
        }

        if (cmd == "getRaitingChampV2")
        {
            OnGetChampOnlineResult(a);
        }

        if (cmd == "PushChampData")
        {
            OnPushButtonChamp(a);
        }

        if(cmd == "getLidersChampOfEnd")
        {
            OnGetLidersChampOfEnd(a);
        }

        if (cmd == "sendToChat")
        {
            string login = a.GetUtfString("login");
            string name = a.GetUtfString("name");
            string id = a.GetUtfString("id");
            string text = a.GetUtfString("text");
            string lang = a.GetUtfString("lang");
            // Level, likes and isBid are optional and default to 0, 0 and false, so messages
            // without them are still added to the chat.
            int level = 0;
            if (a.ContainsKey("level"))
            {
                level = a.GetInt("level");
            }
            int likes = 0;
            if (a.ContainsKey("likes"))
            {
                likes = a.GetInt("likes");
            }
            bool isBid = false;
            if (a.ContainsKey("isBid"))
            {
                isBid = a.GetBool("isBid");
            }
            Chat.AddMessage(id, text, lang, login, name, level, likes, isBid);
        }

        if (cmd == "getUserStatPref")
        {
            OnGetUserStat(a);
        }

        // The server has confirmed a pref sent by SendPref, so the pending entry with that id is
        // removed.
        if (cmd == "SetPrefs")
        {
            int id = a.GetInt("id");
            Prefs.Instance.RemovePref(id);
        }

        if (cmd == "GetPrefs")
        {
            // Each key is a pref name whose object carries a type tag and a value. Types other
            // than the four handled here are skipped.
            var keys = a.GetKeys();
            foreach (var string_ in keys)
            {
                ISFSObject pref = a.GetSFSObject(string_);
                string type = pref.GetUtfString("type");
                print(string_ + " :" + pref.ToJson());
                if (type == "string")
                {
                    string value = pref.GetUtfString("value");
                    Prefs.SetString(string_, value, true);
                }
                if (type == "int")
                {
                    int value = pref.GetInt("value");
                    Prefs.SetInt(string_, value, true);
                }
                if (type == "float")
                {
                    // A float value that cannot be read as a float, for example one stored as a
                    // double, is read again as a double and narrowed to float.
                    try
                    {
                        float value = pref.GetFloat("value");
                        Prefs.SetFloat(string_, value, true);
                    }
                    catch
                    {
                        float value = (float)pref.GetDouble("value");
                        Prefs.SetFloat(string_, value, true);
                    }
                }
                if (type == "bool")
                {
                    bool value = pref.GetBool("value");
                    Prefs.SetBool(string_, value, true);
                }
            }
            // The save data is reloaded only after every pref has been applied, so GameSettings
            // picks up the server values before OnGetPref fires.
            GameSettings.ReloadSave();
            OnGetPref();
        }

        if (cmd == "GetLike")
        {
            print("Получили лайк - "+a.GetInt("Like"));            
            Prefs.SetInt("like",a.GetInt("Like"));
        }

        if (cmd == "GetLocation")
        {
            string iso = a.GetUtfString("iso");
            string country = a.GetUtfString("country");
            print("Get Location: (ISO) " + iso + " | (Country) " + country);

            OnLocation(a);
        }
    }

    /// <summary>
    /// Closes the socket at once and then disconnects, so the connection does not outlive this
    /// object.
    /// </summary>
    void OnDestroy()
    {
        smartFox.KillConnection();
	    smartFox.Disconnect();
    }

    public static void SetStream(streaming stream_)
    {
        stream = stream_;
    }

    /// <summary>
    /// Removes every listener from the current client but leaves it connected.
    /// </summary>
    void reset()
    {
        smartFox.RemoveAllEventListeners();
    }

    /// <summary>
    /// The failure is wrapped in the same SFSObject shape as a success ("login" false plus
    /// "error"), so OnLoginAction subscribers handle both cases in one place.
    /// </summary>
    void onErrorLogin(BaseEvent evt)
    {
        string message = (string)evt.Params["errorMessage"];
        SFSObject a = new SFSObject();
        a.PutBool("login", false);
        a.PutUtfString("error", message);
        OnLoginAction(a);
    }

    /// <summary>
    /// The display name comes from the login data, and the login name from the user object.
    /// </summary>
    void onLogin(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        SFSObject data = (SFSObject)evt.Params["data"];        

        userName = data.GetUtfString("name");

        GameSettings.user1.login = user.Name;
        GameSettings.user1.name = userName;
        GameSettings.online = true;

        // isLogin is still true only when this login follows a reconnect, so profile info is
        // reloaded only then; the first login of a session does not call LoadMe here.
        if (isLogin)
        {
            LoadMe();
        }

        isLogin = true;        

        SFSObject sfso = new SFSObject();
        sfso.PutBool("islogin", true);
        bool newReg = data.GetBool("new");
        sfso.PutBool("new", newReg);
        // A new registration returns its credentials, which are passed to OnLoginAction so the
        // caller can store them.
        if (newReg)
        {
            sfso.PutUtfString("login", data.GetUtfString("login"));
            sfso.PutUtfString("pass", data.GetUtfString("pass"));
            sfso.PutUtfString("name", data.GetUtfString("name"));
        }
        // When present, the server's login replaces any login already put in by the registration
        // block.
        if (data.ContainsKey("login"))
        {
            sfso.PutUtfString("login", data.GetUtfString("login"));
        }
        OnLoginAction(sfso);
    }

    /// <summary>
    /// The reply is handled by the getMeInfo branch of onExensionResponse, which updates user1 and
    /// fires OnReciveMe.
    /// </summary>
    public static void LoadMe()
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            smartFox.Send(new ExtensionRequest("getMeInfo", sfso));
        }
    }

    public static void GetUserPhoto(string login)
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutUtfString("login", login);
            smartFox.Send(new ExtensionRequest("GetUserPhoto", sfso));
        }
    }

    /// <summary>
    /// The login is sent under the key "id"; the getUserInfo branch handles the reply.
    /// </summary>
    public static void LoadUserInfo(string login)
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();            
            sfso.PutUtfString("id", login);
            smartFox.Send(new ExtensionRequest("getUserInfo", sfso));
        }
    }

    void onConnection(BaseEvent evt)
    {
        // The error message is read but not used.
        bool success = (bool)evt.Params["success"];
        string error = (string)evt.Params["errorMessage"];

        if (success)
        {
            isConnnected = true;
            OnConnectionToServer(true);            
            print("Conntected to server");
            // After a dropped connection isLogin is still true, so this logs in again with the
            // credentials stored in PlayerPrefs under "loginto" and "passto".
            if (isLogin)
            {
                string log = PlayerPrefs.GetString("loginto");
                string pass = PlayerPrefs.GetString("passto");
                Login(log, pass);
            }
        }
        else
        {
            print("Server is not available");
            isConnnected = false;
            OnConnectionToServer(false);
            // The retry dialog is not shown in the logo, game or init scenes. Choosing ok calls
            // Connection through ConnectedYesNO.
            if (Application.loadedLevelName != "logo" && Application.loadedLevelName != "game" && Application.loadedLevelName != "init")
            {
                GameObject YesNo = Instantiate(Resources.Load("yesno"), Vector3.zero, Quaternion.identity) as GameObject;
                YesNo.GetComponent<MessageDialog>().SetWin(Localization.get("connectionLostTitle"), Localization.get("connectionLostText"));
                YesNo.GetComponent<MessageDialog>().OnResult += ConnectedYesNO;
            }
        }
    }

    void ConnectedYesNO(MessageDialog.eresult res)
    {
        if (res == MessageDialog.eresult.ok)
        {
            Connection();
        }
    }

    /// <summary>
    /// Marks the client offline and schedules Connection one second later. isLogin stays set, so
    /// onConnection logs in again once the reconnect succeeds.
    /// </summary>
    void onConnectionLost(BaseEvent evt)
    {
        GameSettings.online = false;
        isConnnected = false;
        OnConnectionToServer(false);
        Invoke("Connection", 1);

        Debug.Log("Diconnect (Connection Lost): " + (string)evt.Params["reason"]);
        float g = 0;
        foreach (var VARIABLE in pings)
        {
            g += VARIABLE;
        }
        g = g / pings.Count;
        Debug.Log("Ping Avarage: " + g.ToString("###0"));

        // The alert comes from the native UI plugin and its button callback does nothing.
        NPBinding.UI.ShowAlertDialogWithSingleButton("Connection", "Connection lost(Disconnect)", "OK", (ok) =>
              {
              });
    }

    void FixedUpdate()
    {
        if (smartFox != null)
        {
            // Delivers every event queued since the last tick, so all handlers above run here on
            // the main thread.
            smartFox.ProcessEvents();
            // One packet is in flight at a time. For example, if packet 0 is sent at t=10 and not
            // acknowledged, it is sent again at t=13. If its acknowledgement arrives at 13.2,
            // numberPackSend becomes 1 and packet 1 goes out on the next tick.
            if (smartFox.RoomManager.GetJoinedRooms().Count > 0 && packetsToSend.Count > 0 && Time.time > numberTimeToSend)
            {
                
                numberTimeToSend = Time.time + 3;
                SFSObject dataObj = packetsToSend[numberPackSend];
                smartFox.Send(new ExtensionRequest("update", dataObj, smartFox.RoomManager.GetJoinedRooms()[0]));
                timePing2Player_ = Time.time;
            }
            // The oldest saved operation of each list goes to the server; the next waits for its confirmation.
            if (isLogin && GameSettings.online && ActionSaveList.Count > 0 && Time.time > syncTimeSyncData)
            {
                syncTimeSyncData = Time.time + 3;
                SendSyncSaveData(ActionSaveList[0]);
            }
            if (isLogin && GameSettings.online && ActionSaveListGems.Count > 0 && Time.time > syncTimeSyncDataGems)
            {
                syncTimeSyncDataGems = Time.time + 3;
                SendGemsDataSync(ActionSaveListGems[0]);
            }
        }
        // Both timers are recomputed every tick, even while there is no client.
        timeToTimeOut = numberTimeToSend - Time.time;
        timeLastSyncPack = Time.time - timeLastSyncPack_;
    }

    /// <summary>
    /// Sends the current pending packet at once without moving the retry timer or recording the
    /// send time.
    /// </summary>
    void SendDelayPack()
    {
        SFSObject dataObj = packetsToSend[numberPackSend];
        smartFox.Send(new ExtensionRequest("update", dataObj, smartFox.RoomManager.GetJoinedRooms()[0]));
        print("Send Pack: " + dataObj.GetInt("number"));
    }

    /// <summary>
    /// Does nothing when no stream has been registered, so room status calls before a match scene
    /// is set up are dropped.
    /// </summary>
    private static void SetStreemState(GP_RTM_Room status)
    {        
        if (stream != null)
        {
            stream.StatusRoom(status);
        }
    }

    void OnUserExitRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        print("User leave room - "+user.Name);
        // Only another player leaving matters. When no stream is registered, the scene is searched
        // for one, and the result is cached for later calls.
        if(GameSettings.user1.login != user.Name)
        {
            if (stream != null)
            {
                stream.LeftUser();
            }
            else
            {
                stream = FindObjectOfType<streaming>();
                if (stream != null)
                {
                    stream.GetComponent<streaming>().LeftUser();
                }
            }
        }
    }

    void OnUserEnterRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        print("User connect to room - " + user.Name);
    }

    void CreateError(BaseEvent evt)
    {
        string error = (string)evt.Params["errorMessage"];
        print(error);
    }

    void Create(BaseEvent evt)
    {
        Sfs2X.Entities.Room room = (Sfs2X.Entities.Room)evt.Params["room"];
    }

    /// <summary>
    /// A failed join retries matchmaking one second later with the last non-zero layer.
    /// </summary>
    void JoinError(BaseEvent evt)
    {
        print("Ошибка входа в комнату");
        Invoke("RepeatRandGame", 1);
    }

    void Join(BaseEvent evt)
    {
        Sfs2X.Entities.Room room = (Sfs2X.Entities.Room)evt.Params["room"];
        GP_RTM_Room param = new GP_RTM_Room();
        // Both the found and the created room report FINISHING to the stream; any other state
        // value reports nothing.
        if (state == "found")
        {
            param.status = GP_RTM_RoomStatus.GP_RTM_Room_FINISHING;
            SetStreemState(param);
            print("Connected to find room");
        }
        if (state == "create")
        {
            param.status = GP_RTM_RoomStatus.GP_RTM_Room_FINISHING;
            SetStreemState(param);
            print("Connected to create room");
        }
    }

    public void RepeatRandGame()
    {
        RandGame(oldlayer);
    }

    /// <summary>
    /// Starts a matchmaking request. Leaves the current room, marks the stream as started and asks
    /// the "find-blitz" extension for a room; the createdRoom reply then makes the client join it.
    /// Clearing packIds gives the new match an empty duplicate list.
    /// </summary>
    public static void RandGame(int layer = 0)
    {
        if (smartFox != null)
        {
            if(GameSettings.fox)
            {
                layer += GameSettings.fox.AddLayer;
            }
            if (packIds != null)
            {
                packIds.Clear();
            }
            
            // A non-zero layer is remembered and a zero one is replaced by the remembered value.
            // With AddLayer 0, RandGame(3) sends 3 and a later RandGame() sends 3 again; with
            // AddLayer 2, RandGame() sends 2 and remembers it.
            if (layer != 0)
            {
                oldlayer = layer;
            }
            else
            {
                layer = oldlayer;
            }

            if (oldlayer == 0)
            {
                layer = 0;
            }

            smartFox.Send(new LeaveRoomRequest());
            SetStreemState(new GP_RTM_Room
            {
                status = GP_RTM_RoomStatus.GP_RTM_Room_STARTED
            });
            SFSObject sfso;
            sfso = new SFSObject();
            sfso.PutInt("layer", layer);
            smartFox.Send(new ExtensionRequest("find-blitz", sfso));
            conCount = 0;
        }
    }

    /// <summary>
    /// Tagged "login" so the server can tell it apart from a registration, which uses the same
    /// LoginRequest with "reg".
    /// </summary>
    public static void Login(string login_, string pass_)
    {
        SFSObject data = new SFSObject();
        data.PutUtfString("evt", "login");
        data.PutUtfString("pass", pass_);
        smartFox.Send(new LoginRequest(login_, pass_, zone, data));
    }

    /// <summary>
    /// Registration goes through a LoginRequest, so success and failure come back through onLogin
    /// and onErrorLogin like a normal login.
    /// </summary>
    public static void Registration(string login_, string pass_, string name_, byte[] photo_, string email_, string loginID_)
    {
        SFSObject data = new SFSObject();
        data.PutUtfString("name", name_);
        ByteArray photoByte = new ByteArray(photo_);
        data.PutByteArray("photo", photoByte);
        data.PutUtfString("email", email_);
        data.PutUtfString("pass", pass_);
        data.PutUtfString("evt", "reg");
        data.PutUtfString("loginID", loginID_);

        smartFox.Send(new LoginRequest(login_, pass_, zone, data));
    }

    public static void GetUserStat(string login)
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutUtfString("login", login);
            smartFox.Send(new ExtensionRequest("getUserStatPref", sfso));
        }
    }

    public static void getRaitingChamp()
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            smartFox.Send(new ExtensionRequest("getRaitingChamp", sfso));
        }
    }

    public static void getRaitingChampOnline()
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            smartFox.Send(new ExtensionRequest("getRaitingChampOnline", sfso));
        }
    }

    public static void getRaitingChamp2V(int id)
    {
        if (smartFox != null)
        {
            print("Запрос на чамп ID: " + id);
            SFSObject sfso = new SFSObject();
            sfso.PutInt("id", id);
            smartFox.Send(new ExtensionRequest("getRaitingChampV2", sfso));
        }
    }

    public static void StartChamp(int id, string country)
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutInt("id", id);
            sfso.PutUtfString("country", country);
            smartFox.Send(new ExtensionRequest("startChamp", sfso));
        }
    }

    public static void GetScoreChamp(int id = 0)
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutInt("id", id);
            smartFox.Send(new ExtensionRequest("getChampScore", sfso));
        }
    }

    /// <summary>
    /// Both flags write the same "type" key, so when both are true "remove" wins; when neither is
    /// true no type is sent.
    /// </summary>
    public static void SetScoreChamp(int score, bool add, bool remove)
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutInt("score", score);
            if (add)
            {
                sfso.PutUtfString("type","add");
                print("Score: +" + score);
            }
            if (remove)
            {
                sfso.PutUtfString("type", "remove");
                print("Score: -" + score);
            }

            smartFox.Send(new ExtensionRequest("setChampScore", sfso));
        }
    }

    public static void GetLocation()
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            smartFox.Send(new ExtensionRequest("GetLocation", sfso));
        }
    }

    public static void AddGameStat(string player2, int score, int money, string typeGame, bool bot, string scoreGame)
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutUtfString("player1", GameSettings.user1.login);
            sfso.PutUtfString("player2", player2);
            sfso.PutUtfString("typeGame", typeGame);
            sfso.PutInt("money", money);
            sfso.PutInt("score", score);
            sfso.PutBool("bot", bot);
            sfso.PutUtfString("scoreGame", scoreGame);
            smartFox.Send(new ExtensionRequest("AddGameToStat", sfso));
        }
    }

    /// <summary>
    /// Not sent here: the operation is queued with the next persisted gems packID (41 becomes 42)
    /// and FixedUpdate sends it until a getGems reply with that packID removes it.
    /// </summary>
    public static void SetGems(int gems, bool add, bool remove)
    {
        SFSObject sfso = new SFSObject();
        sfso.PutInt("count", gems);
        sfso.PutBool("add", add);
        sfso.PutBool("remove", remove);

        int pack = Prefs.GetInt("packIDGems") + 1;
        Prefs.SetInt("packIDGems", pack);

        sfso.PutInt("packID", pack);
        AddToActionSaveListGems(sfso);
    }

    /// <summary>
    /// Returns false when the pref was not sent, so the caller can keep it and try again; the
    /// SetPrefs reply later removes it by id.
    /// </summary>
    public bool SendPref(SFSObject pref)
    {
        bool isSend = false;
        if (smartFox != null && isConnnected && isLogin && pref != null)
        {
            smartFox.Send(new ExtensionRequest("SetPrefs", pref));
            isSend = true;
        }
        return isSend;
    }

    public void GetPref()
    {
        if (smartFox != null && isConnnected && isLogin)
        {
            smartFox.Send(new ExtensionRequest("GetPrefs", new SFSObject()));
        }
    }

    public static void GetGems()
    {
        if (smartFox != null && GameSettings.online)
        {
            SFSObject sfso = new SFSObject();
            smartFox.Send(new ExtensionRequest("getGems", sfso));
        }
    }

    public static void PushButtonChamp(int id)
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutInt("buttonId", id);
            smartFox.Send(new ExtensionRequest("PushChampButton", sfso));
        }
    }

    public static void getLidersChampOfEnd()
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            smartFox.Send(new ExtensionRequest("getLidersChampOfEnd", sfso));
        }
    }

    public static void SendToChat(string text, string id)
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            sfso.PutUtfString("id", id);
            sfso.PutUtfString("text", text);
            sfso.PutUtfString("login", GameSettings.user1.login);
            sfso.PutUtfString("name", GameSettings.user1.name);
            sfso.PutUtfString("lang", Localization.default_language.ToString());
            sfso.PutInt("level",GameSettings.level_exp);
            sfso.PutInt("likes", GameSettings.like);
            // isBid is true when the player has at least 500 money, for example 500 yes and 499
            // no.
            sfso.PutBool("isBid",(GameSettings.money >= 500));
            smartFox.Send(new ExtensionRequest("sendToChat", sfso));
        }
    }

    /// <summary>
    /// Sends one LeaveRoomRequest with no room given, while LeftRoom sends one for each joined
    /// room.
    /// </summary>
    public static void LeaveRoom()
    {
        if (smartFox != null)
        {
            smartFox.Send(new LeaveRoomRequest());
        }
    }

    /// <summary>
    /// Restarts numbering for both directions and clears pending packets and timers. It must be
    /// called between matches, because FixedUpdate looks for the packet keyed by numberPackSend,
    /// which starts again from 0. packId is not reset.
    /// </summary>
    public static void ResetSendList()
    {
        numberPack = 0;
        packIds.Clear();
        packetsToSend.Clear();
        numbersPackList.Clear();
        numberTimeToSend = 0;
        numberPackSend = 0;        
        timeLastSyncPack = 0;
        timeLastSyncPack_ = 0;
    }
    /// <summary>
    /// Queues the packet but does not send it; FixedUpdate sends it in turn. Outside a room the
    /// data is dropped silently. "number" drives acknowledgements, while "id" drives the receiver's
    /// duplicate check.
    /// </summary>
    public static void Send(string data)
    {
        if (smartFox != null && smartFox.JoinedRooms.Count > 0)
        {
            SFSObject dataObj = new SFSObject();
            dataObj.PutBool("isData", true);
            dataObj.PutInt("id", packId);
            dataObj.PutInt("number", numberPack);
            dataObj.PutBool("isByte", false);
            dataObj.PutUtfString("data", data);
            packetsToSend.Add(numberPack, dataObj);
            numberPack++;            
            packId++;
        }
    }

    /// <summary>
    /// Same as the string overload, but the payload is a byte array and "isByte" is true, so the
    /// receiver calls the byte overload of onUserVarsUpdate.
    /// </summary>
    public static void Send(byte[] data)
    {
        if (smartFox != null && smartFox.JoinedRooms.Count > 0)
        {
            SFSObject dataObj = new SFSObject();
            dataObj.PutBool("isData", true);
            dataObj.PutInt("id", packId);
            dataObj.PutInt("number", numberPack);
            dataObj.PutBool("isByte", true);
            dataObj.PutByteArray("data", new ByteArray(data));
            packetsToSend.Add(numberPack, dataObj);
            numberPack++;
            packId++;
        }
    }

    /// <summary>
    /// Passes the data to stream unless this id is already in packIds. Then, if the list has grown
    /// past 25 entries, it removes entries from the front.
    /// </summary>
    void onUserVarsUpdate(int id, string data)
    {
        bool exsist = false;
        foreach (var VARIABLE in packIds)
        {
            if (VARIABLE == id)
            {
                print("PackID is Exist!");
                exsist = true;
            }
        }
        if (!exsist)
        {
            packIds.Add(id);
            stream.ReciveData(data);
        }
        if (packIds.Count > 25)
        {
            int extra = packIds.Count - 25;
            for (int i = 0; i < extra; i++)
            {
                packIds.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Byte-array version of the same duplicate check and hand-off.
    /// </summary>
    void onUserVarsUpdate(int id, byte[] data)
    {
        bool exsist = false;
        foreach (var VARIABLE in packIds)
        {
            if (VARIABLE == id)
            {
                print("PackID is Exist!");
                exsist = true;
            }
        }
        if (!exsist)
        {
            packIds.Add(id);
            stream.ReciveData(data);
        }
        if (packIds.Count > 25)
        {
            int extra = packIds.Count - 25;
            for (int i = 0; i < extra; i++)
            {
                packIds.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Handles user-variable updates from other users, reading the packet id from the "id" variable
    /// and the data from "data". Updates for this client's own user are ignored.
    /// </summary>
    void onUserVarsUpdate(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        if (user.Name != userName)
        {
            bool exsist = false;
            foreach (var VARIABLE in packIds)
            {
                if (VARIABLE == user.GetVariable("id").GetIntValue())
                {
                    print("PackID is Exist!");
                    exsist = true;
                }
            }
            if (!exsist)
            {
                packIds.Add(user.GetVariable("id").GetIntValue());
                stream.ReciveData(user.GetVariable("data").GetStringValue());

            }
            if (packIds.Count > 25)
            {
                int extra = packIds.Count - 25;
                for (int i = 0; i < extra; i++)
                {
                    packIds.RemoveAt(i);
                }
            }
        }
    }

    void onRoomVarsUpdate(BaseEvent evt)
    {
        RoomVariable[] changedVars = (RoomVariable[])evt.Params["changedVars"];
        string userName = string.Empty;
        string message = string.Empty;

        foreach (RoomVariable var in changedVars)
        {
            if (var.Name == "userName")
                userName = (string)var.Value;

            if (var.Name == "message")
                message = (string)var.Value;
        }
    }

    /// <summary>
    /// Sends a leave request for every joined room, not just the last one.
    /// </summary>
    public static void LeftRoom()
    {
        if (smartFox != null)
        {
            List<Room> rooms = smartFox.JoinedRooms;
            // Left the room
            foreach (Room item in rooms)
            {
                smartFox.Send(new LeaveRoomRequest(item));
            }
        }
    }

    /// <summary>
    /// Strips the listed punctuation before sending, so "Ann-Marie (1)" becomes "AnnMarie 1".
    /// </summary>
    public static void ChangeName(string newName)
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            newName = newName.Replace(";", string.Empty);
            newName = newName.Replace(":", string.Empty);
            newName = newName.Replace("<", string.Empty);
            newName = newName.Replace(">", string.Empty);
            newName = newName.Replace("(", string.Empty);
            newName = newName.Replace(")", string.Empty);
            newName = newName.Replace("-", string.Empty);
            newName = newName.Replace("+", string.Empty);
            newName = newName.Replace("*", string.Empty);
            newName = newName.Replace(",", string.Empty);
            newName = newName.Replace("/", string.Empty);
            newName = newName.Replace("\\", string.Empty);
            newName = newName.Replace("|", string.Empty);
            sfso.PutUtfString("newName", newName);
            smartFox.Send(new ExtensionRequest("ChangeName", sfso));
        }
    }

    public static void ChangePhoto(Texture2D photo)
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();
            // The photo is sent PNG-encoded.
            sfso.PutByteArray("newPhoto", new ByteArray(photo.EncodeToPNG()));
            smartFox.Send(new ExtensionRequest("ChangePhoto", sfso));
        }
    }

    public static void AddLikeToUser(string login)
    {
        if (smartFox != null)
        {
            print("Like to: "+login);
            SFSObject sfso = new SFSObject();
            sfso.PutUtfString("login", login);
            smartFox.Send(new ExtensionRequest("AddLikeToUser2", sfso));
        }
    }

    /// <summary>
    /// Queues an "add" operation that carries every stat with "like" fixed at 0, under a new
    /// packID. The counter is stored in Prefs before queueing, so a restart does not reuse it (last
    /// 7 means this one is 8). FixedUpdate sends it until a getOperationResult with the same packID
    /// removes it.
    /// </summary>
    public static void AddSaveData(int coins, int gold, int aims, int level, int totalExp, int currentExp, int levelExp, int wins, int fwins, int goals, int countgames, int countchamp2, int countchamp3, int countchamp4, int winchamp2,int winchamp3, int winchamp4, int countchamp1day, int countchamp7day, int maxchamp1day, int maxchamp7day)
    {
        SFSObject sfso = new SFSObject();
        sfso.PutInt("coins", coins);
        sfso.PutInt("gold", gold);
        sfso.PutInt("aims", aims);
        sfso.PutInt("level", level);
        sfso.PutInt("totalexp", totalExp);
        sfso.PutInt("currentexp", currentExp);
        sfso.PutInt("levelexp", levelExp);
        sfso.PutInt("wins", wins);
        sfso.PutInt("fwins", fwins);
        sfso.PutInt("goals", goals);
        sfso.PutInt("countgames", countgames);
        sfso.PutInt("countchamp2", countchamp2);
        sfso.PutInt("countchamp3", countchamp3);
        sfso.PutInt("countchamp4", countchamp4);
        sfso.PutInt("winchamp2", winchamp2);
        sfso.PutInt("winchamp3", winchamp3);
        sfso.PutInt("winchamp4", winchamp4);
        sfso.PutInt("countchamp1day", countchamp1day);
        sfso.PutInt("countchamp7day", countchamp7day);
        sfso.PutInt("maxchamp1day", maxchamp1day);
        sfso.PutInt("maxchamp7day", maxchamp7day);
        sfso.PutInt("like", 0);
        sfso.PutUtfString("skins", GetSkins());
        sfso.PutUtfString("action", "add");
        int pack = Prefs.GetInt("packID") + 1;
        Prefs.SetInt("packID", pack);
        sfso.PutInt("packID", pack);
        AddToActionSaveList(sfso);
    }

    /// <summary>
    /// Queues a "remove" operation that carries only currency and current experience, numbered from
    /// the same packID counter as the other save operations.
    /// </summary>
    public static void RemoveSaveData(int coins, int gold, int aims, int currentExp)
    {
        SFSObject sfso = new SFSObject();
        sfso.PutInt("coins", coins);
        sfso.PutInt("gold", gold);
        sfso.PutInt("aims", aims);
        sfso.PutInt("currentexp", currentExp);
        sfso.PutUtfString("action", "remove");
        int pack = Prefs.GetInt("packID") + 1;
        Prefs.SetInt("packID", pack);
        sfso.PutInt("packID", pack);
        AddToActionSaveList(sfso);
    }

    /// <summary>
    /// Queues a "set" operation with the current stats and likes, but with coins, gold and aims as
    /// 0, using the shared packID counter.
    /// </summary>
    public static void SetSaveData()
    {
        SFSObject sfso = new SFSObject();
        sfso.PutInt("coins", 0);
        sfso.PutInt("gold", 0);
        sfso.PutInt("aims", 0);
        sfso.PutInt("level", GameSettings.user1.level);
        sfso.PutInt("totalexp", GameSettings.total_exp);
        sfso.PutInt("currentexp", GameSettings.current_exp);
        sfso.PutInt("levelexp", GameSettings.level_exp);
        sfso.PutInt("wins", GameSettings.user1.wins);
        sfso.PutInt("fwins", GameSettings.user1.fwins);
        sfso.PutInt("goals", GameSettings.user1.goals);
        sfso.PutInt("countgames", GameSettings.user1.countgames);
        sfso.PutInt("countchamp2", GameSettings.countchamp2);
        sfso.PutInt("countchamp3", GameSettings.countchamp3);
        sfso.PutInt("countchamp4", GameSettings.countchamp4);
        sfso.PutInt("winchamp2", GameSettings.winchamp2);
        sfso.PutInt("winchamp3", GameSettings.winchamp3);
        sfso.PutInt("winchamp4", GameSettings.winchamp4);
        sfso.PutInt("countchamp1day", GameSettings.countchamp1day);
        sfso.PutInt("countchamp7day", GameSettings.countchamp7day);
        sfso.PutInt("maxchamp1day", GameSettings.maxchamp1day);
        sfso.PutInt("maxchamp7day", GameSettings.maxchamp7day);
        sfso.PutInt("like", GameSettings.like);
        sfso.PutUtfString("skins", GetSkins());
        sfso.PutUtfString("action", "set");
        int pack = Prefs.GetInt("packID") + 1;
        Prefs.SetInt("packID", pack);
        sfso.PutInt("packID", pack);
        AddToActionSaveList(sfso);
    }

    /// <summary>
    /// Sent at once and not queued. The reply is handled as "getAll" and, only the first time in a
    /// session, overwrites the local values with the server's.
    /// </summary>
    public static void GetAllSaveData()
    {
        if (smartFox != null)
        {
            SFSObject sfso = new SFSObject();            
            sfso.PutInt("coins", GameSettings.money);
            sfso.PutInt("gold", 0);
            sfso.PutInt("aims", GameSettings.numHints);
            sfso.PutInt("level", GameSettings.user1.level);
            sfso.PutInt("totalexp", GameSettings.total_exp);
            sfso.PutInt("currentexp", GameSettings.current_exp);
            sfso.PutInt("levelexp", GameSettings.level_exp);
            sfso.PutInt("wins", GameSettings.user1.wins);
            sfso.PutInt("fwins", GameSettings.user1.fwins);
            sfso.PutInt("goals", GameSettings.user1.goals);
            sfso.PutInt("countgames", GameSettings.user1.countgames);
            sfso.PutUtfString("skins", GetSkins());

            sfso.PutInt("countchamp2", GameSettings.countchamp2);
            sfso.PutInt("countchamp3", GameSettings.countchamp3);
            sfso.PutInt("countchamp4", GameSettings.countchamp4);
            sfso.PutInt("winchamp2", GameSettings.winchamp2);
            sfso.PutInt("winchamp3", GameSettings.winchamp3);
            sfso.PutInt("winchamp4", GameSettings.winchamp4);
            sfso.PutInt("countchamp1day", GameSettings.countchamp1day);
            sfso.PutInt("countchamp7day", GameSettings.countchamp7day);
            sfso.PutInt("maxchamp1day", GameSettings.maxchamp1day);
            sfso.PutInt("maxchamp7day", GameSettings.maxchamp7day);
            sfso.PutInt("like", GameSettings.like);

            sfso.PutUtfString("action", "getAll");

            smartFox.Send(new ExtensionRequest("UpdateSaveData", sfso));
        }
    }

    /// <summary>
    /// Sends and drops the operation from the queue right away, without waiting for a confirmation.
    /// </summary>
    public static void SendSaveData(SFSObject item)
    {
        if (smartFox != null && GameSettings.online)
        {
            smartFox.Send(new ExtensionRequest("UpdateSaveData", item));
            RemoveToActionSaveList(item);
        }
    }

    /// <summary>
    /// Sends without removing the operation; it stays at the head of the queue until the matching
    /// getOperationResult arrives.
    /// </summary>
    public static void SendSyncSaveData(SFSObject item)
    {
        if (smartFox != null && GameSettings.online)
        {
            smartFox.Send(new ExtensionRequest("UpdateSaveData", item));
        }
    }

    /// <summary>
    /// Sends and removes the gems operation right away, without waiting for a confirmation.
    /// </summary>
    public static void SendGemsData(SFSObject item)
    {
        if (smartFox != null && GameSettings.online)
        {
            smartFox.Send(new ExtensionRequest("setGems", item));
            RemoveToActionSaveListGems(item);
        }
    }

    /// <summary>
    /// Sends and leaves the operation queued until a getGems reply with the same packID removes it.
    /// </summary>
    public static void SendGemsDataSync(SFSObject item)
    {
        if (smartFox != null && GameSettings.online)
        {
            smartFox.Send(new ExtensionRequest("setGems", item));
        }
    }
    /// <summary>
    /// Save operations waiting for server confirmation, oldest first. FixedUpdate sends only index
    /// 0, so each operation waits for the previous one to be confirmed.
    /// </summary>
    [SerializeField]
    public static List<SFSObject> ActionSaveList;
    /// <summary>
    /// Binary copy of ActionSaveList that is written to PlayerPrefs. The add and remove helpers
    /// rebuild it on every change.
    /// </summary>
    private static List<byte[]> ActionSaveListJson;

    [SerializeField]
    public static List<SFSObject> ActionSaveListGems;
    private static List<byte[]> ActionSaveListJsonGems;

    static gameModes typeModeGame;    

    /// <summary>
    /// Set by the first getAll reply, so later ones in the same session are ignored.
    /// </summary>
    public static bool isReciveDataSave = false;

    /// <summary>
    /// Earliest Time.time at which FixedUpdate may send the head of the save queue. Sending pushes
    /// it 3 seconds ahead and a confirmation sets it to the current time.
    /// </summary>
    private float syncTimeSyncData = 0;
    private float syncTimeSyncDataGems = 0;

    /// <summary>
    /// Checks indices 0 to 49 for each of four skin prefixes and lists the bought ones, each
    /// followed by ';'. For example, owning easy0 and flags3 gives "easy0;flags3;", and owning none
    /// gives an empty string.
    /// </summary>
    private static string GetSkins()
    {
        string skins = string.Empty;
        for (int i = 0; i < 50; i++)
        {
            string skin = "easy" + i;
            if (PlayerPrefs.GetInt("isBuy-" + skin) > 0)
            {
                skins += skin + ";";
            }
            skin = "flags" + i;
            if (PlayerPrefs.GetInt("isBuy-" + skin) > 0)
            {
                skins += skin + ";";
            }
            skin = "d3D" + i;
            if (PlayerPrefs.GetInt("isBuy-" + skin) > 0)
            {
                skins += skin + ";";
            }
            skin = "premium" + i;
            if (PlayerPrefs.GetInt("isBuy-" + skin) > 0)
            {
                skins += skin + ";";
            }
        }
        return skins;
    }

    /// <summary>
    /// Sends the player's level and the user id from the plugin's current token to a web endpoint
    /// with a GET request, then prints the response text.
    /// </summary>
    public System.Collections.IEnumerator vkLevelLenta()
    {
        WWW www = new WWW("http://203.0.113.4/vkfootball.php?user_id=" + com.playGenesis.VkUnityPlugin.VkApi.currentToken.user_id + "&level=" + GameSettings.level_exp);
        yield return www;
        print(www.text);
        www.Dispose();
    }
}
