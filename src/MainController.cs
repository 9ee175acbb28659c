using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The controller of the match scene: its panels, the synced pieces and ball (gos), whose turn it is and the score.
/// </summary>
public class MainController : MonoBehaviour
{
    public enum eErrorConnect { none, Leave, NoUser }

    public List<id_stream> gos;
    public bool startgame, endgame;
    public int maxgoal;
    public eErrorConnect errorConnect;
    // The bot that plays when no opponent does.
    public Behaviour ai;
    public LobbyPanel lobb;
    public ChampMatchPanel matc;
    public EndLevelPanel EndLevel;
    public BidsPanel bids, champbids;
    public MatchChat chat;
    public PositionButton positionBtn;
    public manager_skin mini_skin2;
    public TextMesh info, moneyScoreText, userName2, userLevel2, userLevel1;
    public SpriteRenderer userIco2, moneyScoreRenderer;
    public Sprite defSp, moneyScoreSprite;
    // Shown on the side whose turn it is.
    public GameObject turn1, turn2;
    public bool isReciveEndTurn, isReciveResetTurn, isResetTurn, isUserLeave;
    public float timeToResetTurn;
    // When the replay of the simulation's step ends.
    private float playUntil;

    void Awake()
    {
        GameSettings.mscript = this;
    }

    // The championship has its own panel, the other matches the lobby; a random or championship match starts the search.
    void Start()
    {
        bool champ = GameSettings.fmode == gameModes.emodes.champ;
        lobb.gameObject.SetActive(!champ);
        matc.gameObject.SetActive(champ);
        if (GameSettings.mode == gameModes.emodes.blitz || GameSettings.mode == gameModes.emodes.champ)
            streaming.FindMatch();
    }

    public void setAnimUserState(GameSettings.eplayer player)
    {
        turn1.SetActive(player == GameSettings.eplayer.player1);
        turn2.SetActive(player == GameSettings.eplayer.player2);
    }

    public void SetIco2()
    {
        userIco2.sprite = GameSettings.user2.ico != null ? GameSettings.user2.ico : defSp;
        userName2.text = GameSettings.user2.name;
        userLevel2.text = GameSettings.user2.level.ToString();
    }

    public void SetLevelExp()
    {
        userLevel1.text = GameSettings.level_exp.ToString();
    }

    // The opponent is gone: the local player wins.
    public void WinSetup()
    {
        EndLevel.Win();
    }

    // A rematch starts from no score.
    public void Revans()
    {
        GameSettings.scoreP1 = 0;
        GameSettings.scoreP2 = 0;
        endgame = false;
    }

    void Update()
    {
        if (Simulation.Simulator.Instance.isPlay && Time.time >= playUntil)
            Simulation.Simulator.Instance.isPlay = false;
    }

    // Replays a step of the server's simulation: each piece gets its kick, then goes through its keyframes; the
    // simulation plays until the last of them.
    public void Kick(Dictionary<string, SerializableVector3> kicks, Dictionary<string, List<Key>> keys)
    {
        foreach (List<Key> frames in keys.Values)
            foreach (Key key in frames)
                playUntil = System.Math.Max(playUntil, Time.time + key.time);
        Simulation.Simulator.Instance.isPlay = playUntil > Time.time;
        foreach (id_stream piece in gos)
        {
            SerializableVector3 force;
            if (kicks.TryGetValue(piece.rid, out force))
                piece.rig.AddForce(Vector3Helper.Inverse((Vector3)force));
            List<Key> frames;
            if (keys.TryGetValue(piece.rid, out frames))
                foreach (Key key in frames)
                    piece.AddAction(id_stream.eaction.teleport, Vector3Helper.Inverse((Vector3)key.position), Vector3.zero, Time.time + key.time, false);
        }
    }
}
