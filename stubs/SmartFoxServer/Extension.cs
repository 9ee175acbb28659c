// A plain stand-in for the game's server: the game's extension commands, each answered from the stored state.
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace SmartFoxServer
{
    public partial class GameServer
    {
        // The stats of the saved data that an operation's answer carries.
        static readonly string[] stats = { "wins", "fwins", "countgames", "goals", "level", "totalexp", "currentexp", "levelexp" };
        static readonly string[] money = { "coins", "gold", "aims" };

        void Extension(Session s, string cmd, SFSObject p, int roomId)
        {
            Account me = s.Account;
            var answer = new SFSObject();
            switch (cmd)
            {
                case "update":
                    // The relay: data and acknowledgements go unchanged to the other players in the room.
                    foreach (var other in rooms.Where(r => r.Id == roomId && r.Players.Contains(s)).SelectMany(r => r.Players).Where(o => o != s))
                        Reply(other, "update", p);
                    return;
                case "find-blitz":
                    int layer = p.GetInt("layer");
                    Reserve(s, r => r.Blitz && r.Layer == layer, () => new GameRoom { Id = ++lastId, Name = "blitz" + lastId, Blitz = true, Layer = layer });
                    return;
                case "inviteGame":
                    string name = p.GetUtfString("roomName");
                    Reserve(s, r => r.Name == name, () => new GameRoom { Id = ++lastId, Name = name });
                    return;
                case "ping":
                    break;
                case "getMeInfo":
                    answer = Profile(me);
                    break;
                case "getUserInfo":
                case "GetUserPhoto":
                    string login = p.GetUtfString(cmd == "getUserInfo" ? "id" : "login");
                    answer = Accounts.FirstOrDefault(a => a.Login == login) is Account found ? Profile(found) : new SFSObject();
                    answer.PutUtfString("login", login);
                    if (!answer.ContainsKey("photo")) answer.PutByteArray("photo", new ByteArray(new byte[0]));
                    break;
                case "UpdateSaveData":
                    answer = SaveData(me, p);
                    break;
                case "setGems":
                    if (me.GemPacks.Add(p.GetInt("packID")))
                        me.Gems = p.GetBool("add") ? me.Gems + p.GetInt("count") : p.GetBool("remove") ? me.Gems - p.GetInt("count") : p.GetInt("count");
                    answer.PutInt("packID", p.GetInt("packID"));
                    cmd = "getGems";
                    goto case "getGems";
                case "getGems":
                    answer.PutInt("count", me.Gems);
                    break;
                // A pref is {id, key, type, value}; GetPrefs answers {key: {type, value}} for each.
                case "SetPrefs":
                    var pref = new SFSObject();
                    pref.data["type"] = p.GetUtfString("type");
                    pref.data["value"] = p.data.GetValueOrDefault("value");
                    me.Prefs[p.GetUtfString("key")] = pref;
                    answer.PutInt("id", p.GetInt("id"));
                    break;
                case "GetPrefs":
                    foreach (var kept in me.Prefs) answer.PutSFSObject(kept.Key, kept.Value);
                    break;
                case "GetLike":
                    answer.PutInt("Like", me.Likes);
                    break;
                case "AddLikeToUser2":
                    foreach (var liked in Accounts.Where(a => a.Login == p.GetUtfString("login"))) liked.Likes++;
                    return;
                case "ChangeName":
                    me.Name = p.GetUtfString("newName");
                    return;
                case "ChangePhoto":
                    me.Photo = p.GetByteArray("newPhoto").Bytes;
                    return;
                case "AddGameToStat":
                    me.Games.Add(p);
                    return;
                case "getUsers":
                case "getUsersOnline":
                case "findusers":
                    var listed = cmd == "getUsers" ? Accounts
                        : cmd == "getUsersOnline" ? Accounts.Where(a => p.GetUtfStringArray("users").Contains(a.Login))
                        : Accounts.Where(a => a.Name.Contains(p.GetUtfString("likename"), StringComparison.OrdinalIgnoreCase)).Skip(p.GetInt("offset")).Take(20);
                    var users = new SFSArray();
                    foreach (var a in listed)
                    {
                        var row = new SFSArray();
                        row.AddInt(a.Id);
                        row.AddUtfString(a.Name);
                        if (cmd != "getUsers") row.AddBool(sessions.Any(o => o.Account == a));
                        users.AddSFSArray(row);
                    }
                    answer.PutSFSArray("users", users);
                    if (cmd == "findusers") cmd = "findUsers";
                    break;
                case "getUserStatPref":
                    var of = Accounts.FirstOrDefault(a => a.Login == p.GetUtfString("login"));
                    answer.PutBool("find", of != null);
                    if (of != null)
                    {
                        answer = Copy(of.Save ?? new SFSObject(), answer);
                        answer.PutUtfString("login", of.Login);
                        answer.PutUtfString("name", of.Name);
                        answer.PutInt("like", of.Likes);
                    }
                    break;
                case "sendToChat":
                    foreach (var o in sessions.Where(o => o.Account != null)) Reply(o, cmd, p);
                    return;
                case "GetLocation":
                    answer.PutUtfString("iso", Iso);
                    answer.PutUtfString("country", Country);
                    break;
                case "startChamp":
                    (me.ChampMember, me.Country) = (true, p.GetUtfString("country"));
                    answer.PutInt("score", me.ChampScore);
                    answer.PutBool("isMember", true);
                    break;
                case "setChampScore":
                    string type = p.GetUtfString("type");
                    me.ChampScore = type == "add" ? me.ChampScore + p.GetInt("score") : type == "remove" ? me.ChampScore - p.GetInt("score") : p.GetInt("score");
                    goto case "getChampScore";
                case "getChampScore":
                    answer.PutInt("score", me.ChampScore);
                    var time = new SFSObject();
                    time.PutInt("seconds", (int)Math.Max(0, (ChampEnd - DateTime.UtcNow).TotalSeconds));
                    time.PutInt("id", ChampId);
                    answer.PutSFSObject("time", time);
                    answer.PutBool("isMember", me.ChampMember);
                    answer.PutInt("jackpot", Jackpot);
                    answer.PutUtfString("country", me.Country);
                    break;
                case "getRaitingChamp":
                case "getRaitingChampOnline":
                case "getRaitingChampV2":
                    answer.PutSFSArray("users", Standings(cmd == "getRaitingChampOnline"));
                    break;
                case "PushChampButton":
                    answer.PutInt("buttonId", p.GetInt("buttonId"));
                    cmd = "PushChampData";
                    break;
                case "getLidersChampOfEnd":
                    bool ended = DateTime.UtcNow >= ChampEnd;
                    answer.PutBool("endchamp", ended);
                    if (ended)
                    {
                        var standings = Standings(false);
                        answer.PutSFSObject("me", standings.Cast<SFSObject>().FirstOrDefault(u => u.GetUtfString("login") == me.Login) ?? Standing(me, 0));
                        answer.PutSFSArray("users", standings);
                        answer.PutInt("jackpot", Jackpot);
                        answer.PutInt("id", ChampId);
                    }
                    break;
                default:
                    Console.WriteLine("Unknown command " + cmd);
                    return;
            }
            Reply(s, cmd, answer);
        }

        static SFSObject Profile(Account a)
        {
            var o = new SFSObject();
            o.PutBool("find", true);
            o.PutUtfString("name", a.Name);
            o.PutUtfString("login", a.Login);
            o.PutByteArray("photo", new ByteArray(a.Photo));
            return o;
        }

        static SFSObject Copy(SFSObject from, SFSObject to)
        {
            foreach (var pair in from.data) to.data[pair.Key] = pair.Value;
            return to;
        }

        // getAll keeps the client's values the first time and answers the kept ones; add, remove and set change them once
        // per packID (extId tells that the packID was done already).
        SFSObject SaveData(Account me, SFSObject p)
        {
            string action = p.GetUtfString("action");
            var answer = new SFSObject();
            if (action == "getAll")
            {
                me.Save ??= Copy(p, new SFSObject());
                Copy(me.Save, answer).PutUtfString("action", "getAll");
                return answer;
            }
            int pack = p.GetInt("packID");
            bool done = !me.Packs.Add(pack);
            me.Save ??= new SFSObject();
            if (!done)
                foreach (var pair in p.data.Where(d => d.Key != "packID" && d.Key != "action"))
                    me.Save.data[pair.Key] = Changed(action, pair.Key, me.Save.data.GetValueOrDefault(pair.Key), pair.Value);
            answer.PutUtfString("action", "getOperationResult");
            answer.PutBool("extId", done);
            answer.PutInt("packID", pack);
            if (!done) foreach (var stat in stats) answer.PutInt(stat, me.Save.GetInt(stat));
            return answer;
        }

        // Numbers are added, taken away or set, but the money (coins, gold, aims) only moves by add and remove; the owned
        // skins ("name;name;") gain those added or are set.
        static object Changed(string action, string key, object had, object given)
        {
            if (given is string skins)
                return action == "set" ? skins : action == "add" ? string.Concat(((had as string) ?? "").Split(';').Union(skins.Split(';')).Where(k => k != "").Select(k => k + ";")) : had;
            int kept = had as int? ?? 0, n = (int)given;
            return action == "remove" ? kept - n : action == "add" || money.Contains(key) ? kept + n : n;
        }

        // The championship's members by score, from position 1.
        SFSArray Standings(bool onlineOnly)
        {
            var standings = new SFSArray();
            int position = 0;
            foreach (var a in Accounts.Where(a => a.ChampMember && (!onlineOnly || sessions.Any(o => o.Account == a))).OrderByDescending(a => a.ChampScore))
                standings.AddSFSObject(Standing(a, ++position));
            return standings;
        }

        static SFSObject Standing(Account a, int position)
        {
            var o = new SFSObject();
            o.PutUtfString("login", a.Login);
            o.PutUtfString("name", a.Name);
            o.PutInt("score", a.ChampScore);
            o.PutInt("position", position);
            return o;
        }
    }
}
