using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece or the ball kept in step with the opponent's game: id is its name here, rid its name there. The opponent's
/// actions wait in act until their time comes, then happen to this object.
/// </summary>
public class id_stream : MonoBehaviour
{
    public enum eaction { kick, velocity, arrow, teleport }

    public class action
    {
        public string id;
        public Vector2 pos;
        public eaction type;
        public Vector3 vel;
        public float time;
        public bool isForce, isGoal, isEndTurn;
        public GameSettings.eplayer player;
        public int score;
        public List<action> positions;
    }

    public string id;
    public string rid;
    public Rigidbody2D rig;
    // Where ResetPosition puts the object back.
    public Vector3 pos;
    public List<action> act = new List<action>();
    // The opponent's aiming arrow on this piece.
    public Vector3 arrowAim, arrowSize;

    void Awake()
    {
        pos = transform.localPosition;
        if (rig == null)
            rig = GetComponent<Rigidbody2D>();
    }

    public void ResetPosition()
    {
        transform.localPosition = pos;
        rig.velocity = Vector2.zero;
    }

    public void AddAction(eaction type, Vector3 pos, Vector3 vel, float time, bool isForce)
    {
        Add(new action { type = type, pos = pos, vel = vel, time = time, isForce = isForce });
    }

    public void AddGoal(GameSettings.eplayer player, int score, float time)
    {
        Add(new action { isGoal = true, player = player, score = score, time = time });
    }

    public void AddEndTurn(float time, bool isForce)
    {
        AddEndTurn(time, isForce, new List<action>());
    }

    // The pieces named in positions (by the opponent's names) go to their places when the turn ends.
    public void AddEndTurn(float time, bool isForce, List<action> positions)
    {
        Add(new action { isEndTurn = true, time = time, isForce = isForce, positions = positions });
    }

    private void Add(action a)
    {
        lock (act)
            act.Add(a);
    }

    void Update()
    {
        List<action> due;
        lock (act)
        {
            due = act.FindAll(a => a.time <= Time.time);
            act.RemoveAll(a => a.time <= Time.time);
        }
        foreach (action a in due)
            Play(a);
    }

    private void Play(action a)
    {
        if (a.isGoal)
        {
            if (a.player == GameSettings.eplayer.player1)
                GameSettings.scoreP1 = a.score;
            else
                GameSettings.scoreP2 = a.score;
        }
        else if (a.isEndTurn)
        {
            foreach (action place in a.positions)
                foreach (id_stream piece in GameSettings.mscript.gos)
                    if (piece.rid == place.id)
                        piece.transform.localPosition = place.pos;
            GameSettings.player = GameSettings.eplayer.player1;
            GameSettings.mscript.setAnimUserState(GameSettings.player);
        }
        else if (a.type == eaction.arrow)
        {
            arrowAim = a.pos;
            arrowSize = a.vel;
        }
        else
        {
            transform.localPosition = a.pos;
            if (a.type == eaction.kick)
                rig.AddForce(a.vel);
            if (a.type == eaction.velocity)
                rig.velocity = a.vel;
        }
    }
}
