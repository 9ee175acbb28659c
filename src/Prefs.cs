using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

/// <summary>
/// PlayerPrefs that the server keeps too. A change made by the game waits in Instance.prefs as {id, key, type, value}
/// until the server answers "SetPrefs" with its id; while logged in, the waiting ones are sent each time one is added.
/// Values that come from the server are only stored.
/// </summary>
public class Prefs
{
    public static Prefs Instance = new Prefs();
    public List<SFSObject> prefs = new List<SFSObject>();
    private static int lastId;

    public static bool GetBool(string key) { return PlayerPrefs.GetInt(key) == 1; }
    public static int GetInt(string key) { return PlayerPrefs.GetInt(key); }

    public static void SetBool(string key, bool value, bool fromServer = false)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        if (!fromServer) Queue(key, value);
    }

    public static void SetInt(string key, int value, bool fromServer = false)
    {
        PlayerPrefs.SetInt(key, value);
        if (!fromServer) Queue(key, value);
    }

    public static void SetFloat(string key, float value, bool fromServer = false)
    {
        PlayerPrefs.SetFloat(key, value);
        if (!fromServer) Queue(key, value);
    }

    public static void SetString(string key, string value, bool fromServer = false)
    {
        PlayerPrefs.SetString(key, value);
        if (!fromServer) Queue(key, value);
    }

    public void RemovePref(int id)
    {
        prefs.RemoveAll(p => p.GetInt("id") == id);
    }

    private static void Queue(string key, object value)
    {
        SFSObject pref = new SFSObject();
        pref.PutInt("id", ++lastId);
        pref.PutUtfString("key", key);
        switch (value)
        {
            case bool b: pref.PutUtfString("type", "bool"); pref.PutBool("value", b); break;
            case int i: pref.PutUtfString("type", "int"); pref.PutInt("value", i); break;
            case float f: pref.PutUtfString("type", "float"); pref.PutFloat("value", f); break;
            default: pref.PutUtfString("type", "string"); pref.PutUtfString("value", (string)value); break;
        }
        Instance.prefs.Add(pref);
        if (GameClient.Instance != null)
            foreach (SFSObject waiting in Instance.prefs.ToArray())
                GameClient.Instance.SendPref(waiting);
    }
}
