/*
 * Relays a two-player networked match between this client and its opponent. Local events are
 * queued as action records. Each physics step serializes them into semicolon-delimited text,
 * compresses it with LzfCodec and sends it through GameClient as a comma-separated byte string;
 * incoming strings are decoded the same way and replayed on the pieces in
 * GameSettings.mscript.gos. Room status changes drive the handshake: EXPIRED starts a repeating
 * connectOK macro, the first connectOK from the peer triggers InitSession, and the peer's
 * initSession record settles who moves first by comparing random tosses, exchanges profile and
 * skin data and starts the ping loop. Peer timestamps are mapped onto the local clock through
 * snulltime, nulltime and buffer_time, and Update falls back to a bot when matchmaking stalls.
 * Static state such as ActionQueue, connectionTime and connectOK is shared, so Start must run
 * before the static AddAction helpers are used.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Globalization;
using GameState;
using System.Linq;
using Simulation;
using Newtonsoft.Json;
using System;
using UnityEngine.SceneManagement;
using Sfs2X;
using Sfs2X.Entities.Data;

/// <summary>
/// A single instance is handed to GameClient in Start. The receive methods, StatusRoom and LeftUser
/// run on that instance, while the AddAction helpers are static and write to the shared
/// ActionQueue.
/// </summary>
public class streaming : MonoBehaviour
{
    /// <summary>
    /// Created in Start and used for outgoing UTF-8 text and for decoding compressed chat payloads
    /// in the macro handler. ReciveData and SendCMD build their own local encoders instead.
    /// </summary>
    private System.Text.UTF8Encoding encoding = null;
    /// <summary>
    /// Seconds added to every peer timestamp after it is converted to local time, so replayed
    /// actions are scheduled that far ahead of their converted moment.
    /// </summary>
    public float buffer_time;
    /// <summary>
    /// On-screen log text: ResetGameState overwrites it and the handshake steps append progress
    /// lines to it.
    /// </summary>
    public TextMesh debug;
    /// <summary>
    /// SendData writes the value's name as the second field of each record, and ReciveData compares
    /// against the same names, so renaming a value changes the wire format.
    /// </summary>
    public enum etype { kick, velocity, goal, foal, initSession, endTurn, arrow, teleport, macro }
    /// <summary>
    /// Holds the last compressed packet from SendData; the 2048-byte array allocated in Start is
    /// replaced on the first send.
    /// </summary>
    private byte[] data;
    /// <summary>
    /// Pushed 30 seconds ahead on each handled room status and 15 seconds ahead whenever a ping
    /// macro arrives.
    /// </summary>
    private float pingTime = 0f;
    /// <summary>
    /// Outgoing records waiting for the next FixedUpdate. The list is created in Start, so calling
    /// a static AddAction helper before Start throws a NullReferenceException.
    /// </summary>
    static public List<action> ActionQueue;
    static private List<action> remover;
    static action rm;
    /// <summary>
    /// Random number exchanged in initSession. The side with the larger value moves first, and
    /// equal values make both sides draw again.
    /// </summary>
    public int toss = 0;
    /// <summary>
    /// nulltime is the local Time.time and snulltime the peer's timestamp captured at the same
    /// moment (initSession receipt, or an end turn that drifted). lagtime = snulltime - nulltime is
    /// the clock offset used for drift checks.
    /// </summary>
    public float nulltime = 0f;
    public float snulltime = 0f;
    public float lagtime = 0f;
    /// <summary>
    /// Set once EXPIRED has started the connectOK loop, so a repeated EXPIRED does not reset the
    /// game again. The other handled statuses clear it.
    /// </summary>
    public bool instance;
    /// <summary>
    /// Local Time.time deadline checked in Update: passing it while startgame is false triggers the
    /// retry or bot fallback.
    /// </summary>
    public static float connectionTime = 0f;
    /// <summary>
    /// Deadline expiries since the last reset: the first expiry only extends the deadline, and the
    /// next one switches to the bot.
    /// </summary>
    public static int timeOutCount = 0;
    /// <summary>
    /// Becomes true on the first connectOK macro, so InitSession is queued only once per match;
    /// Start and FindMatch clear it.
    /// </summary>
    public static bool connectOK;
    /// <summary>
    /// Shown while incoming velocity timestamps drift more than one second from lagtime, and hidden
    /// again once they are back within it.
    /// </summary>
    public GameObject wifiError;
    /// <summary>
    /// This side's draw in the resetTurn exchange, kept so the peer's resetTurnToss reply can be
    /// compared against it.
    /// </summary>
    public static int resetTurnToss = 0;
    /// <summary>
    /// Login of the opponent, copied from GameSettings.user2 after initSession; Start clears it.
    /// </summary>
    public static string login2;
    /// <summary>
    /// Static guard so the first-launch analytics event is reported at most once per process,
    /// whichever path (real opponent or bot) reaches it first.
    /// </summary>
    public static bool isFirstLaunch = false;

    /// <summary>
    /// Last status passed to StatusRoom, compared by reference so the same object is not processed
    /// twice in a row.
    /// </summary>
    private GP_RTM_Room old_st = null;

    void Awake()
    {
        GameClient.ResetSendList();
    }
    //------------------------
   public struct action
    {
        public etype type;
        public string TargetId;
        /// <summary>
        /// For arrow records vec holds the rotation and pos the size, as packed by AddActionArrow.
        /// </summary>
        public Vector3 vec;
        public Vector3 pos;
        public int score;
        public bool isForce;
        public GameSettings.eplayer player;
        public string macro;
        public float time;
        public bool remove;
    }

    //-------------

    void Start()
    {
        // Repeats the GameClient reset and builds the shared queues; any static AddAction call
        // made before this point has no list to add to.
        GameClient.ResetSendList();
        ActionQueue = new List<action>();
       
        remover = new List<action>();
        rm = new action();

        data = new byte[2048];

        // Unity's integer Random.Range excludes its upper bound, so a first launch draws 50 to 99
        // and any other launch -100 to 99, which makes a new player more likely to win the toss.
        if(GameSettings.isFirstLaunch)
            toss = UnityEngine.Random.Range(50, 100);
        else
            toss = UnityEngine.Random.Range(-100, 100);

        encoding = new System.Text.UTF8Encoding();

        // Gives matchmaking 30 seconds before Update's timeout handling starts.
        connectionTime = Time.time + 30f;
        timeOutCount = 0;

        instance = false;
        connectOK = false;
        
        GameClient.SetStream(gameObject.GetComponent<streaming>());
        login2 = string.Empty;
    }
    //---------------
    void FixedUpdate()
    {
        // Every physics step flushes whatever was queued since the previous one; an empty queue
        // sends nothing.
        SendData();
    }
    //--------
    public float timeRate = 0.05f;


    //-----

    public void LeftUser()
    {
        // If the match is still running, online modes switch to a bot, bid screens are told no
        // bids will come, and friend matches end. If it has already ended, a shorter cleanup runs,
        // and its online branch also calls ResetGameState before handing over to the AI.
        if (!GameSettings.mscript.endgame)
        {

            // In rated online modes a guest bot profile replaces the opponent so play continues
            // against the AI. Whichever screen is active, lobby or match, decides which UI is
            // reset.
            if (GameSettings.mode == gameModes.emodes.blitz || GameSettings.mode == gameModes.emodes.champ || GameSettings.mode == gameModes.emodes.worlchamp)
            {
                GameSettings.mscript.EndLevel.UserLeft();

                if (GameSettings.mscript.lobb.gameObject.activeSelf)
                {
                    GameSettings.mscript.lobb.SetUser();
                    // The same guest bot profile is used by every fallback path in this file: name
                    // Guest, empty avatar, level 1, easy skin, login bot.
                    GameSettings.SetUser2("Guest", "", 1, 0, 0, 0, 0,0, 1, manager_skin.etype.easy.ToString(), "bot");
                    GameSettings.player = GameSettings.eplayer.player1;
                    GameSettings.mscript.SetIco2();
                    GameSettings.mscript.startgame = true;
                    GameSettings.scoreP1 = 0;
                    GameSettings.scoreP2 = 0;
                    // The lobby path charges the bid before play continues against the bot.
                    GameSettings.RemoveMoney(GameSettings.bid);
                    GameSettings.mscript.setAnimUserState(GameSettings.player);
                }
                if (GameSettings.mscript.matc.gameObject.activeSelf)
                {
                    GameSettings.mscript.matc.ResetState();
                    GameSettings.mscript.matc.SetConnState(Localization.get("prepare"));
                    GameSettings.mscript.matc.SetConnect();
                    GameSettings.SetUser2("Guest", "", 1, 0, 0, 0, 0, 0, 1, manager_skin.etype.easy.ToString(), "bot");
                    GameSettings.player = GameSettings.eplayer.player1;
                    GameSettings.mscript.SetIco2();
                    GameSettings.mscript.startgame = true;
                    GameSettings.scoreP1 = 0;
                    GameSettings.scoreP2 = 0;
                    GameSettings.mscript.setAnimUserState(GameSettings.player);
                }

                // Leaves the network room and stops the repeating ping and handshake sends before
                // handing control to the AI.
                GameClient.LeaveRoom();

                Stopet();

                GameSettings.mode = gameModes.emodes.ai;
                GameSettings.mscript.ai.enabled = true;
                timeOutCount = 0;

                // WinSetup runs only when the lobby is showing and the match screen is not.
                if (!GameSettings.mscript.matc.gameObject.activeSelf && GameSettings.mscript.lobb.gameObject.activeSelf)
                {
                    GameSettings.mscript.WinSetup();
                }
            }

            if (GameSettings.mode == gameModes.emodes.blitzBids)
            {
                GameSettings.mscript.bids.NoBids();
            }
            if (GameSettings.mode == gameModes.emodes.worlchampBids)
            {
                GameSettings.mscript.champbids.NoBids();
            }
            if (GameSettings.mode == gameModes.emodes.friend)
            {
                GameSettings.mscript.startgame = false;
                GameSettings.mscript.endgame = true;
                GameSettings.mscript.setAnimUserState(GameSettings.eplayer.none);

                // Each piece's pending action list is cleared under its own lock, as
                // ResetGameState does, and then the piece goes back to its start position.
                foreach (id_stream i in GameSettings.mscript.gos)
                {
                    lock (i.act)
                    { i.act.Clear(); }

                    i.ResetPosition();
                }
                
                // Friend matches use GameClient.LeftRoom, the same call the canceled-room status
                // uses, rather than LeaveRoom.
                GameClient.LeftRoom();


                GameSettings.mscript.EndLevel.UserLeft();

                Stopet();
                ads.counter = 0;
                GameSettings.mscript.WinSetup();
            }
            // Records that the opponent left, whatever the mode.
            GameSettings.mscript.errorConnect = MainController.eErrorConnect.Leave;
        }
        else
        {
            if (GameSettings.mode == gameModes.emodes.friend)
            {
                GameSettings.mscript.startgame = false;
                GameSettings.mscript.endgame = true;
                GameSettings.mscript.setAnimUserState(GameSettings.eplayer.none);

                foreach (id_stream i in GameSettings.mscript.gos)
                {
                    lock (i.act)
                    { i.act.Clear(); }

                    i.ResetPosition();
                }

                GameClient.LeftRoom();

                GameSettings.mscript.EndLevel.UserLeft();

                Stopet();
                ads.counter = 0;
            }
            if (GameSettings.mode == gameModes.emodes.blitz || GameSettings.mode == gameModes.emodes.champ || GameSettings.mode == gameModes.emodes.worlchamp)
            {
                GameSettings.mscript.EndLevel.UserLeft();

                if (GameSettings.mscript.lobb.gameObject.activeSelf)
                {
                    GameSettings.mscript.lobb.SetUser();
                    GameSettings.SetUser2("Guest", "", 1, 0, 0, 0, 0, 0, 1, manager_skin.etype.easy.ToString(), "bot");
                    GameSettings.player = GameSettings.eplayer.player1;
                    GameSettings.mscript.SetIco2();
                    GameSettings.mscript.startgame = true;
                    
                    GameSettings.scoreP1 = 0;
                    GameSettings.scoreP2 = 0;
                    GameSettings.RemoveMoney(GameSettings.bid);
                    GameSettings.mscript.setAnimUserState(GameSettings.player);
                } else
                if (GameSettings.mscript.matc.gameObject.activeSelf)
                {
                    GameSettings.mscript.matc.ResetState();
                    GameSettings.mscript.matc.SetConnState(Localization.get("prepare"));
                    GameSettings.mscript.matc.SetConnect();
                    GameSettings.SetUser2("Guest", "", 1, 0, 0, 0, 0, 0, 1, manager_skin.etype.easy.ToString(), "bot");
                    GameSettings.player = GameSettings.eplayer.player1;
                    GameSettings.mscript.SetIco2();
                    GameSettings.mscript.startgame = true;
                    GameSettings.scoreP1 = 0;
                    GameSettings.scoreP2 = 0;
                    GameSettings.RemoveMoney(GameSettings.bid);
                    GameSettings.mscript.setAnimUserState(GameSettings.player);
                }

                GameSettings.mscript.errorConnect = MainController.eErrorConnect.Leave;

                GameClient.LeaveRoom();

                Stopet();

                // The full game state is reset here before switching to the AI, which the
                // running-match branch does not do.
                ResetGameState();
                GameSettings.mode = gameModes.emodes.ai;
                GameSettings.mscript.ai.enabled = true;
                timeOutCount = 0;
            }
        }
    }

    /// <summary>
    /// Dialog callback that returns to the main_menu scene whatever result was chosen.
    /// </summary>
    void OnOK(MessageDialog.eresult res)
    {
        SceneManager.LoadScene("main_menu");
    }
    //-------------
    
    public void StatusRoom(GP_RTM_Room status)
    {
        // Reference comparison: a new status object with the same value is still processed, but
        // the same object twice in a row is not.
        if (old_st != status)
        {
            // In friend games a STARTED status is rewritten to CREATED on the passed object
            // itself, so the wait-for-friend branch runs instead of the find branch, and the
            // caller's object changes too.
            if (GameSettings.fmode == gameModes.emodes.friend || GameSettings.mode == gameModes.emodes.friend)
            {
                if (status.status == GP_RTM_RoomStatus.GP_RTM_Room_STARTED)
                    status.status = GP_RTM_RoomStatus.GP_RTM_Room_CREATED;
            }

            // Each handled status updates the lobby caption when the main controller exists and
            // pushes the deadlines 30 seconds ahead, so Update's timeout does not fire while the
            // room is progressing.
            if(status.status == GP_RTM_RoomStatus.GP_RTM_Room_NEW)
            { //connect

                if (GameSettings.mscript != null)
                    GameSettings.mscript.lobb.state.text = "...";
                pingTime = Time.time + 30f;

                connectionTime = Time.time + 30f;

                instance = false;
            }

            if(status.status == GP_RTM_RoomStatus.GP_RTM_Room_STARTED)
            { //find
                if(GameSettings.mscript != null)
                {
                    GameSettings.mscript.lobb.state.text = Localization.get("find");
                    if ((GameSettings.mode == gameModes.emodes.champ && !GameSettings.mscript.matc.isLoser) ||
                        (GameSettings.fmode == gameModes.emodes.champ && !GameSettings.mscript.matc.isLoser))
                    {
                        GameSettings.mscript.matc.SetConnState(Localization.get("wait"));
                    }
                }
                   
                pingTime = Time.time + 30f;
                connectionTime = Time.time + 30f;

                // On a first launch the deadline is only one second, so Update moves into its
                // retry or bot path almost at once.
                if (GameSettings.isFirstLaunch)
                    connectionTime = Time.time + 1f;

                instance = false;
            }

            // The room was refused: the caption is set, the room is left and the handshake flag is
            // cleared.
            if (status.status == GP_RTM_RoomStatus.GP_RTM_Room_CANCELED)
            { //отказались
                if (GameSettings.mscript != null)
                    GameSettings.mscript.lobb.state.text = "Друг отказался";
                GameClient.LeftRoom();
                instance = false;
            }

            if (status.status == GP_RTM_RoomStatus.GP_RTM_Room_CREATED)//waitFriend
            {
                if (GameSettings.mscript != null)
                    GameSettings.mscript.lobb.state.text = Localization.get("waitfriend");
                pingTime = Time.time + 30f;
                connectionTime = Time.time + 30f;
                instance = false;
            }

            if (status.status == GP_RTM_RoomStatus.GP_RTM_Room_FINISHING)
            { //connection
                if (GameSettings.mscript != null)
                    GameSettings.mscript.lobb.state.text = Localization.get("connection");
                pingTime = Time.time + 30f;
                connectionTime = Time.time + 30f;
                instance = false;

            }

            // EXPIRED is where the handshake begins; the deadlines are pushed ahead even when the
            // handshake is already running.
            if (status.status == GP_RTM_RoomStatus.GP_RTM_Room_EXPIRED)
            {// prepare
                connectionTime = Time.time + 30f;
                pingTime = Time.time + 30f;

                // The instance guard means only the first EXPIRED resets the game and starts the
                // loop.
                if (!instance)
                    {
                        if (GameSettings.mscript != null)
                        {
                            GameSettings.mscript.lobb.state.text = Localization.get("prepare");
                            if ((GameSettings.mode == gameModes.emodes.champ && !GameSettings.mscript.matc.isLoser) ||
                            (GameSettings.fmode == gameModes.emodes.champ && !GameSettings.mscript.matc.isLoser))
                            {
                                GameSettings.mscript.matc.ResetState();
                                GameSettings.mscript.matc.SetConnState(Localization.get("prepare"));
                                GameSettings.mscript.matc.SetConnect();
                            }
                        }
                          
                        // Order matters: state is reset and any running repeats are cancelled
                        // before a fresh ConnectSend loop starts, so an older loop cannot run
                        // alongside the new one.
                        ResetGameState();
                    Stopet();

                    // Sends connectOK three times per second, starting after a third of a second,
                    // until an initSession record arrives and ReciveData cancels it.
                    InvokeRepeating("ConnectSend", 0.33333333333333333333333333333333f, 0.333333333333333333333333333333333f);
                        instance = true;

                    }
            }
        }

        old_st = status;
    }

    /// <summary>
    /// Handshake beacon: the peer answers the first one it receives by queuing InitSession.
    /// </summary>
    public void ConnectSend()
    {
        AddActionMacro("connectOK:1:");
    }

    /// <summary>
    /// Requires GameSettings.mscript, whose UI fields are written without a null check. It clears
    /// scores, pending outgoing records, turn flags, the opponent display and each piece's queue
    /// and position, then resets starBar.
    /// </summary>
    public void ResetGameState()
    {
        debug.text = "Сброс игровых параметров\n";
        print("Сброс игровых параметров");
        GameSettings.scoreP1 = 0;
        GameSettings.scoreP2 = 0;

        // Locked while cleared because the static AddAction helpers add to this list under the
        // same lock.
        lock (ActionQueue)
        { ActionQueue.Clear(); }

        GameSettings.player = GameSettings.eplayer.none;
        GameSettings.mscript.userIco2.sprite = GameSettings.mscript.defSp;
        GameSettings.mscript.EndLevel.userIco2.sprite = GameSettings.mscript.defSp;
        GameSettings.mscript.SetLevelExp();
        GameSettings.mscript.userName2.text = "Player 2";
        GameSettings.mscript.userLevel2.text = "0";
        GameSettings.countkick = 0;
        GameSettings.kick = false;
        GameSettings.motion = false;
        GameSettings.findVel = false;
        timeOutCount = 0;

        foreach (id_stream i in GameSettings.mscript.gos)
        {
            lock(i.act)
            { i.act.Clear(); }
            i.ResetPosition();
        }
        starBar.instance.ResetSystem();
    }


    //-------------------
    static public void AddActionKick(string id, Vector3 vec, Vector3 pos)
    {
        // Each call builds a fresh record stamped with Time.time; the peer turns that stamp into
        // its own schedule time.
        action rm = new action();
        rm.type = streaming.etype.kick;
        rm.TargetId = id;
        rm.vec = vec;
        rm.pos = pos;
        rm.time = Time.time;
        lock (ActionQueue)
            ActionQueue.Add(rm);
    }

    //-------------------
    static public void AddActionVelocity(string id, Vector3 vec, Vector3 pos, bool isForce = false)
    {
        // isForce travels as True or False in the record and is passed through to the piece on the
        // other side.
        action rm = new action();
        rm.type = streaming.etype.velocity;
        rm.TargetId = id;
        rm.vec = vec;
        rm.pos = pos;
        rm.isForce = isForce;
        rm.time = Time.time;
        lock (ActionQueue)
            ActionQueue.Add(rm);
    }
    //-----------------
    static public void AddActionGoal(GameSettings.eplayer player, int score)
    {
        // Scorer and score go out unchanged; the receiver swaps player1 and player2.
        action rm = new action();
        rm.type = streaming.etype.goal;
        rm.score = score;
        rm.player = player;
        rm.time = Time.time;
        lock (ActionQueue)
            ActionQueue.Add(rm);
    }

    static public void AddActionEndTurn(GameSettings.eplayer player,bool isForce = false)
    {
        // The end of a turn goes out as a setEndTurn macro carrying every piece's position, not as
        // an endTurn record.
        SetEndTurn(isForce);
    }


    //-----------------
    static public void AddActionFoal()
    {
        action rm = new action();
        rm.type = streaming.etype.foal;
        rm.time = Time.time;
        lock (ActionQueue)
            ActionQueue.Add(rm);
    }

    static public void AddActionArrow(string id, Vector3 size, Vector3 rot)
    {
        // The packing here puts size into pos and rot into vec, so SendData writes rot first and
        // size second.
        action rm = new action();
        rm.type = streaming.etype.arrow;
        rm.TargetId = id;
        rm.pos = size;
        rm.vec = rot;
        rm.time = Time.time;
        lock (ActionQueue)
            ActionQueue.Add(rm);
    }

    static public void AddActionTeleport(string id, Vector3 pos)
    {
        // Teleport records carry only a position: SendData writes x, y and the id.
        action rm = new action();
        rm.type = streaming.etype.teleport;
        rm.TargetId = id;
        rm.pos = pos;
        rm.time = Time.time;
        ActionQueue.Add(rm);
    }

    //-----------------
    static public void AddActionMacro(string macro)
    {
        // Macros are colon-separated command strings carried inside a single record, so they must
        // not contain a semicolon, which SendData uses between fields.
        action rm = new action();
        rm.type = streaming.etype.macro;
        rm.macro = macro;
        rm.time = Time.time;
        ActionQueue.Add(rm);
    }

    //-------------------
    public void InitSession()
    {
        // The record carries no data of its own; SendData fills it at serialization time from the
        // toss, the local user profile and the PlayerPrefs skin settings.
        action rm = new action();
       
        rm.type = streaming.etype.initSession;
        rm.time = Time.time;
        ActionQueue.Add(rm);
    }

    //-------------

    public void UpdatePos()
    {
        // Only the player1 side streams piece states: for every piece the Rigidbody2D velocity
        // goes into vec and the local position into pos.
        if (GameSettings.player == GameSettings.eplayer.player1)
            foreach (id_stream i in GameSettings.mscript.gos)
            {
                string name = i.id;
                Vector2 rpos = i.GetComponent<Rigidbody2D>().velocity;
                Vector3 vpos = i.transform.localPosition;

               
                AddActionVelocity(name, rpos, vpos);
            }
    }

    /// <summary>
    /// Includes only pieces with a fishka component owned by player1. Example: a at (1.5, 2) and b
    /// at (0, -1) with isInit true give newPos:2:a:1.5:2:b:0:-1:init:True:. Positions become
    /// Vector2, dropping z, and a repeated id makes Dictionary.Add throw.
    /// </summary>
    static public void SetNewPos(bool isInit)
    {

        if (GameSettings.mscript != null)
        {
            Dictionary<string, Vector2> lst = new Dictionary<string, Vector2>();
            foreach (id_stream i in GameSettings.mscript.gos)
            {
                if (i.GetComponent<fishka>() && i.GetComponent<fishka>().player == GameSettings.eplayer.player1)
                {
                    lst.Add(i.id, i.transform.localPosition);
                }

            }

            string s = "";

            // InvariantCulture keeps the decimal separator a dot, so a comma-decimal locale cannot
            // break the colon and comma framing.
            foreach (var i in lst)
                s += i.Key + ":" + i.Value.x.ToString(CultureInfo.InvariantCulture) + ":" + i.Value.y.ToString(CultureInfo.InvariantCulture) + ":";

            s += "init:" + isInit + ":";

            AddActionMacro("newPos:" + lst.Count + ":" + s);
        }
    }
    //-------------

    static public void SetKick3(string id, Vector2 force)
    {
        // Builds setKick:count:kickId:fx:fy: followed by an id:x:y triple for every piece, so the
        // peer can snap all pieces into place before applying the single force.
        if (GameSettings.mscript != null)
        {
            Dictionary<string, Vector2> lst = new Dictionary<string, Vector2>();
            foreach (id_stream i in GameSettings.mscript.gos)
            {
                lst.Add(i.id, i.transform.localPosition);
            }

            string s = string.Empty;
            s += id + ":" + force.x.ToString(CultureInfo.InvariantCulture) + ":" + force.y.ToString(CultureInfo.InvariantCulture) + ":";
            foreach (var i in lst)
                s += i.Key + ":" + i.Value.x.ToString(CultureInfo.InvariantCulture) + ":" + i.Value.y.ToString(CultureInfo.InvariantCulture) + ":";

            AddActionMacro("setKick:" + lst.Count + ":" + s);
        }
    }

    /// <summary>
    /// Requires GameSettings.mscript. All kick triples are written before the positions, and the
    /// setKicks receiver reads exactly two kick triples, so ids needs two entries and forces at
    /// least as many as ids, or indexing throws.
    /// </summary>
    static public void SetKick2(string[] ids, Vector2[] forces)
    {
        Dictionary<string, Vector2> lst = new Dictionary<string, Vector2>();
        foreach (id_stream i in GameSettings.mscript.gos)
        {
            lst.Add(i.id, i.transform.localPosition);
        }

        string s = string.Empty;
        for(int i = 0; i < ids.Length; i++)
            s += ids[i] + ":" + forces[i].x.ToString(CultureInfo.InvariantCulture) + ":" + forces[i].y.ToString(CultureInfo.InvariantCulture) + ":";

        foreach (var i in lst)
            s += i.Key + ":" + i.Value.x.ToString(CultureInfo.InvariantCulture) + ":" + i.Value.y.ToString(CultureInfo.InvariantCulture) + ":";

        AddActionMacro("setKicks:" + lst.Count + ":" + s);

    }
    //--------
    static public void SetEndTurn(bool isForce)
    {
        // The message is setEndTurn:count:True or False: followed by id:x:y per piece; the
        // receiver rebuilds a position list from it.
        if (GameSettings.mscript != null)
        {
            Dictionary<string, Vector2> lst = new Dictionary<string, Vector2>();
            foreach (id_stream i in GameSettings.mscript.gos)
            {
                lst.Add(i.id, i.transform.localPosition);
            }

            string s = string.Empty;
            s += isForce + ":";
            foreach (var i in lst)
                s += i.Key + ":" + i.Value.x.ToString(CultureInfo.InvariantCulture) + ":" + i.Value.y.ToString(CultureInfo.InvariantCulture) + ":";

            AddActionMacro("setEndTurn:" + lst.Count + ":" + s);
        }
    }
    //----------------
    public void PingUpdate()
    {
        // Runs every 5 seconds once a session is initialized; each one moves the peer's pingTime
        // 15 seconds ahead.
        AddActionMacro("ping:1:");
    }
    //--------------
    void SendData()
    {
            // Each record becomes Action;type;fields...;time; and the records of one step are
            // concatenated. Example: a kick of ball with vec (1, 2) and pos (3, 4) at time 10.5
            // gives Action;kick;1;2;3;4;ball;10.5;.
            StringBuilder sb = new StringBuilder(string.Empty);
            foreach (action i in ActionQueue)
            {
                sb.Append("Action;");
                sb.Append(i.type+";");
                if(i.type == etype.kick)
                {
                    sb.Append(i.vec.x.ToString(CultureInfo.InvariantCulture)+";");
                    sb.Append(i.vec.y.ToString(CultureInfo.InvariantCulture) + ";");
                    sb.Append(i.pos.x.ToString(CultureInfo.InvariantCulture) + ";");
                    sb.Append(i.pos.y.ToString(CultureInfo.InvariantCulture) + ";");
                    sb.Append(i.TargetId + ";");
                } 
                if(i.type == etype.velocity)
                {
                    sb.Append(i.vec.x.ToString(CultureInfo.InvariantCulture) + ";");
                    sb.Append(i.vec.y.ToString(CultureInfo.InvariantCulture) + ";");
                    sb.Append(i.pos.x.ToString(CultureInfo.InvariantCulture) + ";");
                    sb.Append(i.pos.y.ToString(CultureInfo.InvariantCulture) + ";");
                    sb.Append(i.TargetId + ";");
                    sb.Append(i.isForce + ";");
                }
                if (i.type == etype.arrow)
                {
                    sb.Append(i.vec.x.ToString(CultureInfo.InvariantCulture) + ";");
                    sb.Append(i.vec.y.ToString(CultureInfo.InvariantCulture) + ";");
                    sb.Append(i.pos.x.ToString(CultureInfo.InvariantCulture) + ";");
                    sb.Append(i.pos.y.ToString(CultureInfo.InvariantCulture) + ";");
                    sb.Append(i.TargetId + ";");
                }
                if (i.type == etype.teleport)
                {
                    sb.Append(i.pos.x.ToString(CultureInfo.InvariantCulture) + ";");
                    sb.Append(i.pos.y.ToString(CultureInfo.InvariantCulture) + ";");
                    sb.Append(i.TargetId + ";");
                }
                if (i.type == etype.goal)
                {
                    sb.Append(i.player + ";");
                    sb.Append(i.score + ";");
                }
                if(i.type == etype.endTurn)
                {
                    // The endTurn record writes the current GameSettings.player, not the record's
                    // own player field.
                    sb.Append(GameSettings.player + ";");
                    sb.Append(i.isForce + ";");
                }
                if (i.type == etype.macro)
                {
                    sb.Append(i.macro + ";");
                }
                // After the type come toss, name, avatar url, level, wins, fwins, goals, games
                // played, skin type, skin number, base number, selected position, login, force,
                // accuracy and time. With Action, the type and the trailing timestamp, the
                // receiver's 19-field check covers all of them.
                if (i.type == etype.initSession)
                {
                    sb.Append(toss + ";");
                    sb.Append(GameSettings.user1.name + ";");
                    sb.Append(GameSettings.user1.urlIco + ";");
                    sb.Append(GameSettings.user1.level + ";");
                    sb.Append(GameSettings.user1.wins + ";");
                    sb.Append(GameSettings.user1.fwins + ";");
                    sb.Append(GameSettings.user1.goals + ";");
                    sb.Append(GameSettings.user1.countgames + ";");
                    sb.Append(PlayerPrefs.GetString("type_skin") + ";");
                    sb.Append(PlayerPrefs.GetInt("num_skin") + ";");
                    sb.Append(PlayerPrefs.GetInt("num_base") + ";");
                    sb.Append(PlayerPrefs.GetInt("pos_selected") + ";");
                    sb.Append(GameSettings.user1.login + ";");
                    sb.Append(GameSettings.user1.force + ";");
                    sb.Append(GameSettings.user1.accuracy + ";");
                    sb.Append(GameSettings.user1.time + ";");
                }
                sb.Append(i.time.ToString(CultureInfo.InvariantCulture) + ";");
            }

        // An empty queue leaves the builder empty and nothing is sent, so steps without events
        // cost no traffic.
        if (sb.Length > 0)
        {
            // The UTF-8 text is compressed with LzfCodec and written as decimal byte values
            // separated by commas, the form that ConvertStringToByteData reverses.
            data = LzfCodec.Compress(encoding.GetBytes(sb.ToString()));
            GameClient.Send(ConvertByteDataToString(data));
        }

        // Cleared after every step whether or not anything was queued.
        lock (ActionQueue)
            ActionQueue.Clear();
        sb = null;
    }

    //==============================
    static public string ConvertByteDataToString(byte[] data)
    {
        // Example: the bytes {1, 200, 3} become the string 1,200,3; an empty array gives an empty
        // string.
        StringBuilder str = new StringBuilder(string.Empty);
        for (int i = 0; i < data.Length; i++)
        {
            if (i != 0) str.Append(",");
            str.Append(data[i]);
        }
        return str.ToString();
    }

    static public byte[] ConvertStringToByteData(string data)
    {
        // Reverses ConvertByteDataToString after stripping every endofline marker; null, or a
        // string left empty, returns null.
        if (data == null)
            return null;
        data = data.Replace("endofline", string.Empty);
        if (data.Equals(string.Empty))
            return null;
        // Splits on the comma character.
        string[] tmp = data.Split(","[0]);
        List<byte> newData = new List<byte>();
        foreach (string s in tmp)
        {
            int v = Convert.ToInt32(s);
            // Negative numbers are read as signed bytes, so -56 becomes 256 - 56 = 200. A value
            // outside -256..255, or a token that is not a number, makes Convert throw.
            int v1 = v < 0 ? (256 + v) : v;
            newData.Add(Convert.ToByte(v1));
        }
        return newData.ToArray();
    }
    //--------------

    public void Stopet()
    {
        // Cancels the UpdatePos, ping and handshake repeats by method name; Unity's CancelInvoke
        // does nothing for names that are not scheduled, so calling it before a restart is
        // harmless.
        CancelInvoke("UpdatePos");
        CancelInvoke("PingUpdate");
        CancelInvoke("ConnectSend");
    }

    public void ReciveData(byte[] data)
    {
        // Handles JSON commands in the layout SendCMD produces. The bytes are
        // LzfCodec-decompressed and read as UTF-8 JSON into an ISFSObject whose CMD string picks
        // the branch; other commands are ignored.
        var encoding = new System.Text.UTF8Encoding();
        string dataJSON = encoding.GetString(LzfCodec.Decompress(data));
        ISFSObject requestObj = SFSObject.NewFromJsonData(dataJSON);

        string CMD = requestObj.GetUtfString("CMD");
        if (CMD == "Step")
        {
            // Step carries three JSON strings keyed by each piece's rid: key lists, absolute
            // positions and kick forces.
            string modelKeysJSON = requestObj.GetUtfString("Keys");
            string positionsKeyJSON = requestObj.GetUtfString("NullPositions");
            string kicksKeyJSON = requestObj.GetUtfString("Kicks");

            Dictionary<string, List<Key>> DKeys =
                JsonConvert.DeserializeObject<Dictionary<string, List<Key>>>(modelKeysJSON);

            Dictionary<string, SerializableVector3> nullPositions =
                JsonConvert.DeserializeObject<Dictionary<string, SerializableVector3>>(positionsKeyJSON);

            Dictionary<string, SerializableVector3> kickForces =
                JsonConvert.DeserializeObject<Dictionary<string, SerializableVector3>>(kicksKeyJSON);

            foreach (KeyValuePair<string, SerializableVector3> item in nullPositions)
            {
                string key = item.Key;
                // Positions go through Vector3Helper.Inverse and are rounded to 4 decimals; the
                // forces below are rounded to 3.
                Vector3 value = Vector3Helper.Round(Vector3Helper.Inverse((Vector3)item.Value), 4);

                foreach (id_stream i in GameSettings.mscript.gos)
                {

                    if (key == i.rid){
                        i.transform.localPosition = value;
                    }

                }
            }

            foreach (KeyValuePair<string, SerializableVector3> item in kickForces)
            {

                foreach (id_stream i in GameSettings.mscript.gos)
                {
                    if(item.Key == i.rid)
                    {
                        i.rig.AddForce(Vector3Helper.Round(Vector3Helper.Inverse((Vector3)item.Value), 3));
                    }
                }

            }

            // Forces are already applied above, so Kick receives an empty force map along with the
            // key lists.
            GameSettings.mscript.Kick(new Dictionary<string, SerializableVector3>(), DKeys);

        }


        if (CMD == "PhotoAvatar")
        {
            ISFSObject dataObj = requestObj.GetSFSObject("Data");
            bool avatar = dataObj.GetBool("avatar");
            // The sprite comes from GameSettings.user2.ico, not from the message; it is applied to
            // the mini skin and to every player2 piece.
            Sprite Photo = GameSettings.user2.ico;
            GameSettings.mscript.mini_skin2.SetSkinFromSprite(Photo);
            foreach (id_stream i in GameSettings.mscript.gos)
            {
                if(i.GetComponent<fishka>() != null && i.GetComponent<fishka>().player == GameSettings.eplayer.player2)
                {
                    manager_skin ms = i.GetComponent<manager_skin>();
                    ms.SetSkinFromSprite(Photo);
                }

            }

        }
    }

    public void SendCMD(string cmd, SFSObject data)
    {
      
        // Wraps cmd and data as a CMD/Data pair, serializes it to JSON, encodes it as UTF-8 and
        // compresses it with LzfCodec, then sends raw bytes, matching what ReciveData(byte[])
        // expects.
        var sfsObject = new SFSObject();

        sfsObject.PutUtfString("CMD", cmd);
        sfsObject.PutSFSObject("Data", data);
        var encoding = new System.Text.UTF8Encoding();
        byte[] ar = LzfCodec.Compress(encoding.GetBytes(sfsObject.ToJson()));

        GameClient.Send(ar);
    }

    public void ReciveData(string data)
    {
        var encoding = new System.Text.UTF8Encoding();
        // Decodes SendData's comma byte string, splits it on semicolons and walks every field.
        // Each Action marker starts a record whose type field picks a handler, and HasFields
        // guards every fixed-width read so truncated records are skipped rather than read past the
        // end.
        string dataJSON = encoding.GetString(LzfCodec.Decompress(ConvertStringToByteData(data)));
        string[] s = dataJSON.Split(';');

        float lt = 0;
        for (int i = 0; i < s.Length; i++)
            if (s[i] == "Action" && HasFields(s, i, 2))
            {
                // Needs 19 fields, from Action through the trailing timestamp.
                if (s[i + 1] == etype.initSession.ToString() && HasFields(s, i, 19))
                {
                    // The peer has initialized, so the connectOK beacon stops.
                    CancelInvoke("ConnectSend");
                    
                    int parSession = int.Parse(s[i + 2]);
                    print("Parametr: "+ parSession);
                    // A larger own toss means moving first as player1. Example: own 40 against the
                    // peer's 12 gives isFirst true and player1, and own -5 against 30 gives
                    // player2. Equal tosses fall to the else branch, which draws again.
                    if (toss != parSession)
                    {
                        if (toss > parSession)
                        {
                            GameSettings.isFirst = true;
                        }
                        if (toss < parSession)
                        {
                            GameSettings.isFirst = false;
                        }

                        lock (debug)
                            debug.text += "Мы играем первые: " + GameSettings.isFirst + " \n";
                        

                       
                        print("First move: "+GameSettings.isFirst);
                            if (GameSettings.isFirst)
                        {
                            GameSettings.player = GameSettings.eplayer.player1;
                        }
                            if (!GameSettings.isFirst)
                        {
                            GameSettings.player = GameSettings.eplayer.player2;
                        }

                        if (GameSettings.player == GameSettings.eplayer.player1 && GameSettings.mscript.positionBtn)
                        {
                            GameSettings.mscript.positionBtn.isReady = true;
                        }

                        // Starts a 120-second turn timer.
                        GameSettings.mscript.timeToResetTurn = Time.time + 120;

                        print("Player: " + GameSettings.player);
                        GameSettings.mscript.setAnimUserState(GameSettings.player);
                        // Next, SetUser2 builds the opponent from fields 3 to 14: name, avatar
                        // url, level, wins, fwins, goals, games played, skin number (11), base
                        // number (12), skin type (10) and login (14).
                        GameSettings.revPlayer = GameSettings.player;

                          //2 INFO 
                          GameSettings.SetUser2(s[i + 3], s[i + 4], System.Int32.Parse(s[i + 5]), System.Int32.Parse(s[i + 6]), System.Int32.Parse(s[i + 7]),
                                System.Int32.Parse(s[i + 8]), System.Int32.Parse(s[i + 9]),System.Int32.Parse(s[i + 11]), System.Int32.Parse(s[i + 12]),s[i + 10],s[i+14]);

                      
                        GameSettings.sName = GameSettings.user2.name;

                    login2 = GameSettings.user2.login;

                    // Skins go only to pieces owned by player2. The type string maps to
                    // manager_skin.etype and stays easy for anything unrecognised, photo included.
                    foreach (id_stream j in GameSettings.mscript.gos)
                    {
                        if(j.GetComponent<fishka>() != null && j.GetComponent<fishka>().player == GameSettings.eplayer.player2)
                        {
                            manager_skin.etype tp = manager_skin.etype.easy;
                            string typeSkin = s[i + 10];
                            if (typeSkin == manager_skin.etype.easy.ToString())
                                tp = manager_skin.etype.easy;
                            if (typeSkin == manager_skin.etype.flags.ToString())
                                tp = manager_skin.etype.flags;
                            if (typeSkin == manager_skin.etype.premium.ToString())
                                tp = manager_skin.etype.premium;
                            if (typeSkin == manager_skin.etype.pseudo.ToString())
                                tp = manager_skin.etype.pseudo;
                            if (typeSkin == manager_skin.etype.d3D.ToString())
                                tp = manager_skin.etype.d3D;
                            if (typeSkin == manager_skin.etype.prize.ToString())
                                tp = manager_skin.etype.prize;
                            int num = int.Parse(s[i + 11]);
                            int numB = int.Parse(s[i + 12]);
                            int revPos = int.Parse(s[i + 13]);

                            // If the opponent chose the same non-photo skin type and number as the
                            // local PlayerPrefs, its number is swapped between 0 and 1 and its
                            // type forced to easy. Example: both easy 0 gives the opponent easy 1.
                            // With a local number other than 0 or 1 only the type changes.
                            if(tp != manager_skin.etype.photo && tp.ToString() == PlayerPrefs.GetString("type_skin") && num == PlayerPrefs.GetInt("num_skin"))
                            {
                                int numsk = PlayerPrefs.GetInt("num_skin");
                                    if (numsk == 0)
                                    num = 1;
                                    if (numsk == 1)
                                    num = 0;
                                tp = manager_skin.etype.easy;
                            }

                            // The opponent's selected position (field 13) is handed to
                            // manager_position.SetReverPos.
                            j.GetComponent<manager_position>().SetReverPos(revPos);

                            // Photo skins use the generic PhotoNormal sprite until a PhotoAvatar
                            // command applies user2.ico.
                            if (typeSkin != manager_skin.etype.photo.ToString())
                            {
                                GameSettings.mscript.mini_skin2.SetSkin(typeSkin, num);
                                j.GetComponent<manager_skin>().SetSkin(tp, num,numB);
                            }
                            else
                            {
                                GameSettings.mscript.mini_skin2.SetSkinFromSprite(SpriteDatabase.Instance.PhotoNormal);
                                j.GetComponent<manager_skin>().SetSkinFromSprite(SpriteDatabase.Instance.PhotoNormal);
                                j.GetComponent<manager_skin>().SetMainBase(numB);
                            }
                        }

                    }

                        // Clock sync: snulltime is the peer's send time (field 18), nulltime the
                        // local receipt time and lagtime their difference. Later records map a
                        // peer stamp t to nulltime + t - snulltime + buffer_time.
                        snulltime = float.Parse(s[i + 18], CultureInfo.InvariantCulture);
                        nulltime = Time.time;
                        lagtime = snulltime - nulltime;

                        // Friend matches always use a bid of 100 and three goals.
                        if (GameSettings.mode == gameModes.emodes.friend)
                    {
                        GameSettings.bid = 100;
                        GameSettings.maxGoals = 3;
                    }
                    // The ping loop starts 5 seconds after init and repeats every 5 seconds until
                    // Stopet.
                    InvokeRepeating("PingUpdate", 5, 5);
                        GameSettings.mscript.startgame = true;

                    GameSettings.mscript.maxgoal = GameSettings.maxGoals;
                    GameSettings.mscript.info.text = GameSettings.mscript.maxgoal.ToString();

                    if (GameSettings.mode != gameModes.emodes.worlchamp && GameSettings.mode != gameModes.emodes.worlchampBids)
                    {
                        // Custom format with space-separated thousands; Trim drops the leading
                        // spaces left by unused # placeholders, so 1500 shows as 1 500.
                        GameSettings.mscript.moneyScoreText.text = GameSettings.bid.ToString("# ### ###").Trim();  
                    }
                    else
                    {
                        GameSettings.mscript.moneyScoreText.text = GameSettings.bidScore.ToString("# ### ###").Trim();
                        GameSettings.mscript.moneyScoreRenderer.sprite = GameSettings.mscript.moneyScoreSprite;
                    }

                    if (GameSettings.mode == gameModes.emodes.worlchamp && GameSettings.fmode == gameModes.emodes.worlchamp)
                    {
                        GameClient.SetScoreChamp(GameSettings.bidScore,false,true);
                    }
                 
                        GameSettings.mscript.Invoke("SetIco2", 1);

                    // In bid modes nobody has the turn and startgame stays off after init.
                    if (GameSettings.mode == gameModes.emodes.blitzBids)
                    {
                        GameSettings.player = GameSettings.eplayer.none;
                        GameSettings.mscript.setAnimUserState(GameSettings.player);

                        GameSettings.mscript.startgame = false;
                    }

                    if (GameSettings.mode == gameModes.emodes.worlchampBids)
                    {
                        GameSettings.player = GameSettings.eplayer.none;
                        GameSettings.mscript.setAnimUserState(GameSettings.player);

                        GameSettings.mscript.startgame = false;
                    }


                    // The bid is charged here in every mode except blitzBids and champ.
                    if (GameSettings.mode != gameModes.emodes.blitzBids && GameSettings.mode != gameModes.emodes.champ)
                    {
                        GameSettings.RemoveMoney(GameSettings.bid);
                    }

                    // Sends this side's player1 pieces to the peer as the initial newPos.
                    SetNewPos(true);

                        if(GameSettings.isFirstLaunch && !isFirstLaunch)
                        {
                            isFirstLaunch = true;
                            gstat_manager.SetEventFirstLaunch("Online", "FindOponentEvent");
                        }


                        // A local photo skin is announced with a PhotoAvatar command carrying the
                        // active pattern's sprite string.
                        string type_skin = PlayerPrefs.GetString("type_skin");
                        if(type_skin == manager_skin.etype.photo.ToString())
                        {
                            var sfsObject = new SFSObject();

                            string name_pattern = PlayerPrefs.GetString("active_pattern");
                            string imageStr = SpriteDatabase.GetSpriteString(name_pattern);
                            sfsObject.PutBool("avatar", true);
                            sfsObject.PutUtfString("photoStr", imageStr);
                            SendCMD("PhotoAvatar", sfsObject);
                        }

                        //Card INFO

                        int hCard = int.Parse(s[i + 15]);
                        // Fields 15 to 17, sent from force, accuracy and time, become the
                        // opponent's card parameters.
                        int rCard = int.Parse(s[i + 16]);
                        int kCard = int.Parse(s[i + 17]);
                        GameSettings.user2.SetParamCard(hCard, rCard, kCard);


                    }
                    else //Повтор инита
                    {
                        // Equal tosses: a fresh toss is drawn and InitSession queued again, so the
                        // next initSession from each side decides.
                        lock (debug.text)
                            debug.text += "Инициализация сессии провалена, повтор ... \n";
                        toss = UnityEngine.Random.Range(-100, 100);
                        InitSession();
                    }
                }

                // Layout: vx, vy, px, py, id, time (8 fields); vector and position are negated.
                // Example: nulltime 40, snulltime 100, stamp 103, buffer_time 0.2 gives 40 + 103 -
                // 100 + 0.2 = 43.2.
                if (s[i + 1] == etype.kick.ToString() && HasFields(s, i, 8))
                {
                    Vector2 vec = new Vector2(float.Parse(s[i + 2], CultureInfo.InvariantCulture), float.Parse(s[i + 3], CultureInfo.InvariantCulture)) * -1;
                    Vector2 pos = new Vector2(float.Parse(s[i + 4], CultureInfo.InvariantCulture), float.Parse(s[i + 5], CultureInfo.InvariantCulture)) * -1;
                    string id = s[i + 6];
                    float ctime = nulltime + float.Parse(s[i + 7], CultureInfo.InvariantCulture) - snulltime + buffer_time;
                    lt = ctime;
                    // Routed to every piece whose rid equals the id.
                    AddActionIDStreem(id, id_stream.eaction.kick, pos, vec, ctime);

                }
                // Layout: vx, vy, px, py, id, isForce, time (9 fields); bool.Parse accepts the
                // True or False written by SendData.
                if (s[i + 1] == etype.velocity.ToString() && HasFields(s, i, 9))
                {
                    Vector2 vec = new Vector2(float.Parse(s[i + 2], CultureInfo.InvariantCulture), float.Parse(s[i + 3], CultureInfo.InvariantCulture)) * -1;
                    Vector2 pos = new Vector2(float.Parse(s[i + 4], CultureInfo.InvariantCulture), float.Parse(s[i + 5], CultureInfo.InvariantCulture)) * -1;
                    string id = s[i + 6];
                    bool isForce = bool.Parse(s[i + 7]);
                    float ctime = nulltime + float.Parse(s[i + 8], CultureInfo.InvariantCulture) - snulltime + buffer_time;
                    lt = ctime;

                    // The stamp is then checked for drift: the stamp minus the current local time
                    // should equal lagtime. With lagtime 60, a stamp of 103 received at 43 gives
                    // 0; received at 44.5 it gives 1.5, over 1, so wifiError shows until a record
                    // is back within a second.
                    AddActionIDStreem(id, id_stream.eaction.velocity, pos, vec, ctime,isForce);

                    //Неожиданное отключение игрока
                    if (Mathf.Abs(lagtime - (float.Parse(s[i + 8], CultureInfo.InvariantCulture) - Time.time)) > 1)
                    {
                        if (!wifiError.activeSelf)
                        {
                            wifiError.SetActive(true);
                        }
                    }
                    else
                    {
                        if (wifiError.activeSelf)
                        {
                            wifiError.SetActive(false);
                        }

                    }
                }

                // Matches AddActionArrow's packing: the first pair (vec) is kept unchanged and
                // passed as the velocity argument, and the second pair (pos) is negated and passed
                // as the position argument.
                if (s[i + 1] == etype.arrow.ToString() && HasFields(s, i, 8))
                {
                    Vector2 size = new Vector2(float.Parse(s[i + 2], CultureInfo.InvariantCulture), float.Parse(s[i + 3], CultureInfo.InvariantCulture));
                    Vector2 rot = new Vector2(float.Parse(s[i + 4], CultureInfo.InvariantCulture), float.Parse(s[i + 5], CultureInfo.InvariantCulture)) * -1;
                    string id = s[i + 6];
                    float ctime = nulltime + float.Parse(s[i + 7], CultureInfo.InvariantCulture) - snulltime + buffer_time;
                    lt = ctime;
                    AddActionIDStreem(id, id_stream.eaction.arrow, rot, size, ctime);

                }

                // Layout: x, y, id, time (6 fields); the position is not negated and the velocity
                // argument is zero.
                if (s[i + 1] == etype.teleport.ToString() && HasFields(s, i, 6))
                {
                    Vector2 pos = new Vector2(float.Parse(s[i + 2], CultureInfo.InvariantCulture), float.Parse(s[i + 3], CultureInfo.InvariantCulture));
                    Vector2 rot = Vector2.zero * -1;
                    string id = s[i + 4];
                    float ctime = nulltime + float.Parse(s[i + 5], CultureInfo.InvariantCulture) - snulltime + buffer_time;
                    lt = ctime;
                    AddActionIDStreem(id, id_stream.eaction.teleport, pos, rot, ctime);

                }

                // The scorer is swapped, so the peer's player1 is this side's player2 and the
                // other way round; any other name gives none.
                if (s[i + 1] == etype.goal.ToString() && HasFields(s, i, 5))
                {
                    GameSettings.eplayer pl = GameSettings.eplayer.none;
                    if (s[i + 2] == GameSettings.eplayer.player1.ToString())
                        pl = GameSettings.eplayer.player2;
                    if (s[i + 2] == GameSettings.eplayer.player2.ToString())
                        pl = GameSettings.eplayer.player1;

                    int score = int.Parse(s[i + 3]);
                    float ctime = nulltime + float.Parse(s[i + 4], CultureInfo.InvariantCulture) - snulltime + buffer_time;
                    lt = ctime;
                    AddGoal(pl, score, ctime);

                }
                // Layout: player, isForce, time (5 fields), with the same player swap as goals.
                if (s[i + 1] == etype.endTurn.ToString() && HasFields(s, i, 5))
                {
                    GameSettings.eplayer pl = GameSettings.eplayer.none;
                    if (s[i + 2] == GameSettings.eplayer.player1.ToString())
                        pl = GameSettings.eplayer.player2;
                    if (s[i + 2] == GameSettings.eplayer.player2.ToString())
                        pl = GameSettings.eplayer.player1;

                    bool isForce = bool.Parse(s[i + 3]);
                    float ctime = nulltime + float.Parse(s[i + 4], CultureInfo.InvariantCulture) - snulltime + buffer_time;
                    lt = ctime;




                    AddEndTurn(ctime,pl,isForce);
                    //Накладка
                    if (Mathf.Abs(lagtime - (float.Parse(s[i + 4], CultureInfo.InvariantCulture) - Time.time)) > 1)
                    {
                        // Drift over one second re-syncs the clock: this stamp becomes the new
                        // snulltime and now the new nulltime, so later records are scheduled from
                        // it, while the end turn just queued keeps the old mapping.
                        print("--");
                        print("Lag: " + (lagtime - (float.Parse(s[i + 4], CultureInfo.InvariantCulture) - Time.time)));
                        print("--");
                        
                        snulltime = float.Parse(s[i + 4], CultureInfo.InvariantCulture);
                        nulltime = Time.time;
                        lagtime = snulltime - nulltime;
                    }

                    // isMotion is cleared on every fishka piece after an end turn.
                    foreach (id_stream piece in GameSettings.mscript.gos)
                        if (piece.GetComponent<fishka>() != null)
                        {
                            piece.GetComponent<fishka>().isMotion = false;
                        }
                }

                if (s[i + 1] == etype.macro.ToString() && HasFields(s, i, 3))
                {
                    // The macro is split on colons and every token is checked against the command
                    // names, so one string can carry several commands, and each command reads its
                    // arguments relative to its own token.
                    string[] macro = s[i + 2].Split(':');

                    for (int mc = 0; mc < macro.Length; mc++)
                    {
                        if (macro[mc] == "connectOK")
                        {
                            // Only the first connectOK queues InitSession; the rest are ignored.
                            if (!connectOK)
                            {
                                lock (debug.text)
                                    debug.text += "Получено ОК - Инит сессии \n";
                                InitSession();

                                connectOK = true;
                            }
                        }

                        // revans is forwarded to both the main controller and the end-level
                        // screen.
                        if (macro[mc] == "revans")
                        {
                            GameSettings.mscript.Revans();
                            GameSettings.mscript.EndLevel.Revans();
                        }

                        if (macro[mc] == "ping")
                        {
                            // A received ping moves pingTime 15 seconds ahead.
                            pingTime = Time.time + 15;
                        }
                        if (macro[mc] ==  "chat" && HasFields(macro, mc, 2))
                        {
                            // The plain chat command carries a message index, not text.
                            GameSettings.mscript.chat.ShowMessage(int.Parse(macro[mc + 1]));
                        }
                        if (macro[mc] == "chatIn" && HasFields(macro, mc, 2) && GameSettings.mscript.chat.isOn)
                        {
                            // The chatIn payload is compressed UTF-8 written as comma-separated
                            // bytes; it contains no colon, so it survives the split as one token.
                            // It is shown only while chat is on.
                            string msg = encoding.GetString(LzfCodec.Decompress(ConvertStringToByteData(macro[mc + 1])));
                            GameSettings.mscript.chat.ShowMessage(msg);
                        }

                        if(macro[mc] == "bidPosition" && HasFields(macro, mc, 2))
                        {
                            // The opponent's bid slot is applied as player 2 in whichever bid
                            // screen is active.
                            int pos = int.Parse(macro[mc + 1]);
                            if(GameSettings.mode == gameModes.emodes.blitzBids)
                                GameSettings.mscript.bids.SetBidPlayer(2, pos);
                            if (GameSettings.mode == gameModes.emodes.worlchampBids)
                                GameSettings.mscript.champbids.SetBidPlayer(2, pos);

                        }
                        // Only the close state is handled; it closes player 2's bid on the active
                        // bid screen.
                        if(macro[mc] == "bidState" && HasFields(macro, mc, 2))
                        {
                            string state = macro[mc + 1];
                            if(state == "close")
                            {
                                if (GameSettings.mode == gameModes.emodes.blitzBids)
                                    GameSettings.mscript.bids.ClosePlayer2Bid();

                                if (GameSettings.mode == gameModes.emodes.worlchampBids)
                                    GameSettings.mscript.champbids.ClosePlayer2Bid();


                            }
                        }

                        // Hint suppression is passed to the active bid screen.
                        if (macro[mc] == "bidNoHints")
                        {
                            if (GameSettings.mode == gameModes.emodes.blitzBids)
                                GameSettings.mscript.bids.NoHints();

                            if (GameSettings.mode == gameModes.emodes.worlchampBids)
                                GameSettings.mscript.champbids.NoHints();


                        }
                        if (macro[mc] == "debug")
                        {
                            RemoteLogger.Enable();
                        }

                        // WinSetup runs whenever the peer reports that a user left.
                        if(macro[mc] == "isUserLeave")
                        {
                            GameSettings.mscript.WinSetup();
                        }

                        // num counts tokens, three per piece, and the loop stops early if a triple
                        // is cut off. Example: newPos:2:a:1.5:2:b:0:-1 gives num 6, with triples
                        // read at offsets 2 and 5 past the token. Positions are negated and
                        // written to both the transform and piece.pos.
                        if(macro[mc] == "newPos" && HasFields(macro, mc, 2))
                        {
                            int num = int.Parse(macro[mc + 1]) * 3;
                            for (int p = 0; p < num && HasFields(macro, mc + 2 + p, 3); p+=3)
                            {
                                string id = macro[mc + 2 + p];
                                float x = float.Parse(macro[mc + 3 + p], CultureInfo.InvariantCulture);
                                float y = float.Parse(macro[mc + 4 + p], CultureInfo.InvariantCulture);
                                Vector2 pos = new Vector2(x, y) * -1;
                               
                                foreach (id_stream piece in GameSettings.mscript.gos)
                                    if (piece.rid == id)
                                    {
                                    piece.transform.localPosition = pos;
                                    piece.pos = pos;
                                    }
                            }
                        }

                        // Layout after the token: count, kick id, fx, fy, then id:x:y per piece.
                        // Every position is snapped first (negated, rounded to 4 decimals), and
                        // only then is the negated force, rounded to 3 decimals, applied.
                        if(macro[mc] == "setKick" && HasFields(macro, mc, 5))
                        {
                            int num = int.Parse(macro[mc + 1])*3;
                            string idKick = macro[mc + 2];
                            float kx = float.Parse(macro[mc + 3], CultureInfo.InvariantCulture);
                            float ky = float.Parse(macro[mc + 4], CultureInfo.InvariantCulture);
                            for (int p = 0; p < num && HasFields(macro, mc + 5 + p, 3); p+=3)
                            {

                                string id = macro[mc + 5 + p];
                                float x = float.Parse(macro[mc + 6 + p], CultureInfo.InvariantCulture);
                                float y = float.Parse(macro[mc + 7 + p], CultureInfo.InvariantCulture);

                                Vector2 pos = new Vector2(x, y) * -1;
                                pos = Vector2Helper.Round(pos, 4);

                                foreach (id_stream piece in GameSettings.mscript.gos)
                                    if (piece.rid == id)
                                    {
                                        piece.transform.localPosition = pos;
                                        piece.rig.transform.localPosition = pos;
                                    }
                            }

                            foreach (id_stream piece in GameSettings.mscript.gos)
                                if (piece.rid == idKick)
                                    piece.rig.AddForce(Vector2Helper.Round(new Vector2(kx,ky) * -1, 3));
                        }

                        // Like setKick but with two kick triples at offsets 2 to 7, so positions
                        // start at offset 8; both forces are applied after every position is
                        // snapped.
                        if (macro[mc] == "setKicks" && HasFields(macro, mc, 8))
                        {
                            int num = int.Parse(macro[mc + 1]) * 3;
                            string idKick = macro[mc + 2];
                            float kx = float.Parse(macro[mc + 3], CultureInfo.InvariantCulture);
                            float ky = float.Parse(macro[mc + 4], CultureInfo.InvariantCulture);

                            string sidKick = macro[mc + 5];
                            float skx = float.Parse(macro[mc + 6], CultureInfo.InvariantCulture);
                            float sky = float.Parse(macro[mc + 7], CultureInfo.InvariantCulture);

                            for (int p = 0; p < num && HasFields(macro, mc + 8 + p, 3); p += 3)
                            {
                                
                                string id = macro[mc + 8 + p];
                                float x = float.Parse(macro[mc + 9 + p], CultureInfo.InvariantCulture);
                                float y = float.Parse(macro[mc + 10 + p], CultureInfo.InvariantCulture);

                                Vector2 pos = new Vector2(x, y) * -1;
                                pos = Vector2Helper.Round(pos, 4);

                                foreach (id_stream piece in GameSettings.mscript.gos)
                                    if (piece.rid == id)
                                    {
                                        piece.transform.localPosition = pos;
                                        piece.rig.transform.localPosition = pos;
                                    }
                            }

                            foreach (id_stream piece in GameSettings.mscript.gos)
                                if (piece.rid == idKick)
                                    piece.rig.AddForce(Vector2Helper.Round(new Vector2(kx, ky) * -1, 3));

                            foreach (id_stream piece in GameSettings.mscript.gos)
                                if (piece.rid == sidKick)
                                    piece.rig.AddForce(Vector2Helper.Round(new Vector2(skx, sky) * -1, 3));
                        }

                        // The positions are negated without rounding, collected with their ids and
                        // passed, with the force flag and time 0, to the id_stream on this
                        // component's own GameObject.
                        if (macro[mc] == "setEndTurn" && HasFields(macro, mc, 3))
                        {
                            int num = int.Parse(macro[mc + 1]) * 3;
                            bool force = bool.Parse(macro[mc + 2]);
                            id_stream id_Stream = GetComponent<id_stream>();

                            List<id_stream.action> lst = new List<id_stream.action>();
                            for (int p = 0; p < num && HasFields(macro, mc + 3 + p, 3); p += 3)
                            {
                                
                                string id = macro[mc + 3 + p];
                                float x = float.Parse(macro[mc + 4 + p], CultureInfo.InvariantCulture);
                                float y = float.Parse(macro[mc + 5 + p], CultureInfo.InvariantCulture);

                                Vector2 pos = new Vector2(x, y) * -1;

                                id_stream.action a = new id_stream.action();
                                a.id = id;
                                a.pos = pos;

                                lst.Add(a);
                               
                            }
                            id_Stream.AddEndTurn(0, force, lst);

                        }

                        if (macro[mc] == "setEndTurnEvent")
                        {
                            // Only raises the flag that an end-turn event arrived.
                            GameSettings.mscript.isReciveEndTurn = true;
                        }

                        if (macro[mc] == "resetTurn" && HasFields(macro, mc, 2))
                        {
                            // Only the side whose current player name matches answers, with a
                            // fresh resetTurnToss draw.
                            string pl = macro[mc + 1];
                            if (pl == GameSettings.player.ToString())
                            {
                                resetTurnToss = UnityEngine.Random.Range(-100, 100);
                                AddActionMacro("resetTurnToss:" + resetTurnToss + ":");
                            }
                        }

                        if(macro[mc] == "resetTurnToss" && HasFields(macro, mc, 2))
                        {
                            // TryParse leaves 0 when the token is not a number.
                            int resetTurnTossEnemy = 0;
                            int.TryParse(macro[mc+1], out resetTurnTossEnemy);

                            // A larger enemy draw makes this side player1, and a smaller one makes
                            // it player2 with a fresh 120-second timer; turn flags are cleared
                            // either way. Example: own 10, enemy 35 gives player1.
                            if (resetTurnTossEnemy > resetTurnToss || resetTurnTossEnemy < resetTurnToss)
                            {
                                GameSettings.motion = false;
                                GameSettings.kick = false;
                                GameSettings.mscript.isReciveResetTurn = false;
                                GameSettings.mscript.isResetTurn = false;
                                if (resetTurnTossEnemy > resetTurnToss)
                                {
                                    
                                    GameSettings.player = GameSettings.eplayer.player1;
                                }
                                if (resetTurnTossEnemy < resetTurnToss)
                                {
                                    GameSettings.player = GameSettings.eplayer.player2;
                                    GameSettings.mscript.timeToResetTurn = Time.time + 120;
                                }
                                
                                GameSettings.mscript.setAnimUserState(GameSettings.player);
                            }
                            // Equal draws trigger a new draw and resend until the two differ.
                            if (resetTurnTossEnemy == resetTurnToss)
                            {
                                resetTurnToss = UnityEngine.Random.Range(-100, 100);
                                AddActionMacro("resetTurnToss:" + resetTurnToss + ":");
                            }
                        }
                    }
                }
            }
    }

    private static bool HasFields(string[] fields, int start, int count)
    {
        // True when fields[start] through fields[start + count - 1] all exist; the long cast keeps
        // start + count from overflowing. Example: 10 fields, start 7, count 3 gives 10 <= 10,
        // true; count 4 gives false.
        return start >= 0 && (long)start + count <= fields.Length;
    }

    public void AddActionIDStreem(string id, id_stream.eaction acti, Vector3 pos, Vector3 vel, float stime,bool isForce = false)
    {
        // Matches pieces by rid and skips null entries; every piece sharing the rid receives the
        // action.
        foreach (id_stream i in GameSettings.mscript.gos)
        {
            if (i != null)
                if (i.rid == id)
                    i.AddAction(acti, pos, vel, stime,isForce);
        }
    }

    public void AddGoal(GameSettings.eplayer player, int score, float stime)
    {
        // Matched by id rather than rid: only pieces whose id is ball receive goals.
        foreach (id_stream i in GameSettings.mscript.gos)
        {
            if (i != null)
                if (i.id == "ball")
                {

                    i.AddGoal(player, score, stime);
                }
        }
    }

    public void AddEndTurn(float stime, GameSettings.eplayer player, bool isForce)
    {
        // Only pieces whose id is ball receive the end turn, at the converted time stime.
        foreach (id_stream i in GameSettings.mscript.gos)
            if (i != null)
                if (i.id == "ball")
                {
                        i.AddEndTurn(stime, isForce);
                }
    }

    //------------

    void Update()
    {
        // In friend mode, once the deadline passes with no game started and the lobby not
        // dismissed, the caption reports that the invitation was not accepted.
        if(Time.time > connectionTime && !GameSettings.mscript.startgame && GameSettings.mode == gameModes.emodes.friend && !GameSettings.mscript.lobb.Dismiss)
        {
            GameSettings.mscript.lobb.state.text = "Игрок не принял приглашение";
        }

        bool os = true;
        if (os)
        {

            // Deadline passed with no game started: blitz and champ retry once, then fall back to
            // a bot.
            if (Time.time > connectionTime && !GameSettings.mscript.startgame)
            {
                if (GameSettings.mode == gameModes.emodes.blitz || GameSettings.mode == gameModes.emodes.champ || GameSettings.mode == gameModes.emodes.friend)
                {

                    if (GameSettings.mode == gameModes.emodes.blitz)
                    {
                        print("Тут");
                        // The first expiry grants 5 more seconds (1 on a first launch), and the
                        // next switches to the bot, charges the bid and records NoUser. Example:
                        // FindMatch sets the deadline 5 seconds ahead, so with no status updates
                        // the search gives up after about 10 seconds.
                        if (timeOutCount > 0)
                        {
                            GameClient.LeaveRoom();
                            ResetGameState();
                            
                            GameSettings.SetUser2("Guest", "", 1, 0, 0, 0, 0, 0, 1, manager_skin.etype.easy.ToString(), "bot");
                            GameSettings.mscript.lobb.SetUser();
                            GameSettings.mscript.startgame = true;

                            GameSettings.mode = gameModes.emodes.ai;
                            GameSettings.mscript.ai.enabled = true;
                            GameSettings.player = GameSettings.eplayer.player1;
                            GameSettings.mscript.setAnimUserState(GameSettings.player);

                            timeOutCount = 0;
                            GameSettings.mscript.SetIco2();
                            GameSettings.scoreP1 = 0;
                            GameSettings.scoreP2 = 0;


                            GameSettings.RemoveMoney(GameSettings.bid);

                            GameSettings.mscript.errorConnect = MainController.eErrorConnect.NoUser;

                            if (GameSettings.isFirstLaunch && !isFirstLaunch)
                            {
                                isFirstLaunch = true;
                                gstat_manager.SetEventFirstLaunch("Online - Bot", "FindOponentEvent");
                            }
                        }
                        else
                        {
                            connectionTime = Time.time + 5;
                            if (GameSettings.isFirstLaunch)
                                connectionTime = Time.time + 1f;
                        }
                        timeOutCount++;
                    }

                    //CHAMP

                    if (GameSettings.mode == gameModes.emodes.champ || GameSettings.fmode == gameModes.emodes.champ)
                    {
                        // Champ follows the same pattern but also resets the match screen;
                        // ResetGameState runs before LeaveRoom, and no bid is charged.
                        if (timeOutCount > 0)
                        {
                            ResetGameState();
                            GameClient.LeaveRoom();
                            GameSettings.mscript.matc.ResetState();
                            GameSettings.mscript.matc.SetConnState(Localization.get("prepare"));
                            GameSettings.mscript.matc.SetConnect();
                            GameSettings.mode = gameModes.emodes.ai;
                            GameSettings.player = GameSettings.eplayer.player1;
                            GameSettings.mscript.ai.enabled = true;
                            GameSettings.mscript.setAnimUserState(GameSettings.player);


                            timeOutCount = 0;
                            GameSettings.SetUser2("Guest", "", 1, 0, 0, 0, 0, 0, 1, manager_skin.etype.easy.ToString(), "bot");
                            GameSettings.mscript.matc.SetUser();
                            GameSettings.mscript.SetIco2();
                            GameSettings.scoreP1 = 0;
                            GameSettings.scoreP2 = 0;

                            GameSettings.mscript.errorConnect = MainController.eErrorConnect.NoUser;

                            if (GameSettings.isFirstLaunch && !isFirstLaunch)
                            {
                                isFirstLaunch = true;
                                gstat_manager.SetEventFirstLaunch("Online - Bot", "FindOponentEvent");
                            }
                        }
                        else
                        {
                            connectionTime = Time.time + 5;
                            if (GameSettings.isFirstLaunch)
                                connectionTime = Time.time + 1f;
                        }

                        timeOutCount++;
                    }

                    //FRIEND

                    if (GameSettings.mode == gameModes.emodes.friend && !GameSettings.mscript.lobb.Dismiss)
                    {
                        // Friend mode never falls back: the caption shows a long-wait message and
                        // the deadline moves another 30 seconds ahead.
                        GameSettings.mscript.lobb.state.text = "Долгое ожидание";
                        connectionTime = Time.time + 30f;
                    }

                }
            }
        }
    }
    //---------------
    static public void FindMatch()
    {
        // Starts random matchmaking. The deadline is 5 seconds ahead (immediate on a first launch,
        // so Update's retry starts on the next frame), the handshake flag is cleared, and a
        // Layerlevel of 0 is raised to 1 before GameClient.RandGame.
        connectionTime = Time.time + 5f;
        if (GameSettings.isFirstLaunch)
            connectionTime = Time.time;
        connectOK = false;

        if (GameSettings.Layerlevel == 0)
            GameSettings.Layerlevel = 1;
        GameClient.RandGame(GameSettings.Layerlevel);
        GameSettings.mscript.isUserLeave = false;
    }
}
