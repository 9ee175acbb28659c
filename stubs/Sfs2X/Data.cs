// Replaces the SmartFox client: SFSObject and SFSArray keep typed values; they round-trip through a binary form (the
// game saves its pending operations that way, and it is the wire format) and through JSON (Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        string GetUtfString(string key);
        int GetInt(string key);
        bool GetBool(string key);
        float GetFloat(string key);
        double GetDouble(string key);
        ISFSObject GetSFSObject(string key);
        bool ContainsKey(string key);
        string ToJson();
    }

    public interface ISFSArray : IEnumerable
    {
        int Size();
        ISFSArray GetSFSArray(int index);
        int GetInt(int index);
        string GetUtfString(int index);
        bool GetBool(int index);
    }

    // A missing key reads as the type's default; a value of another type throws InvalidCastException.
    public class SFSObject : ISFSObject
    {
        internal readonly Dictionary<string, object> data = new Dictionary<string, object>();

        T Get<T>(string key) => data.TryGetValue(key, out var v) ? (T)v : default;
        public string GetUtfString(string key) => Get<string>(key);
        public int GetInt(string key) => Get<int>(key);
        public bool GetBool(string key) => Get<bool>(key);
        public float GetFloat(string key) => Get<float>(key);
        public double GetDouble(string key) => Get<double>(key);
        public ByteArray GetByteArray(string key) => Get<ByteArray>(key);
        public string[] GetUtfStringArray(string key) => Get<string[]>(key);
        public ISFSObject GetSFSObject(string key) => Get<SFSObject>(key);
        public ISFSArray GetSFSArray(string key) => Get<SFSArray>(key);
        /// <summary>
        /// Returns the stored value as it is, unlike the SmartFox client, whose GetClass rebuilds
        /// an instance of a registered class; this stub also has no PutClass.
        /// </summary>
        public object GetClass(string key) => Get<object>(key);
        public bool ContainsKey(string key) => data.ContainsKey(key);
        public string[] GetKeys() => data.Keys.ToArray();

        public void PutUtfString(string key, string value) => data[key] = value;
        public void PutInt(string key, int value) => data[key] = value;
        public void PutBool(string key, bool value) => data[key] = value;
        public void PutFloat(string key, float value) => data[key] = value;
        public void PutByteArray(string key, ByteArray value) => data[key] = value;
        public void PutUtfStringArray(string key, string[] value) => data[key] = value;
        public void PutSFSObject(string key, SFSObject value) => data[key] = value;
        public void PutSFSArray(string key, SFSArray value) => data[key] = value;

        public ByteArray ToBinary()
        {
            var bytes = new MemoryStream();
            Codec.Write(new BinaryWriter(bytes), this);
            return new ByteArray(bytes.ToArray());
        }
        public static SFSObject NewFromBinaryData(ByteArray ba) => (SFSObject)Codec.Read(new BinaryReader(new MemoryStream(ba.Bytes)));

        public string ToJson() => JsonConvert.SerializeObject(Codec.Plain(this));
        public static ISFSObject NewFromJsonData(string json) =>
            (SFSObject)Codec.FromJson(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));
    }

    public class SFSArray : ISFSArray
    {
        internal readonly List<object> data = new List<object>();

        T Get<T>(int index) => (T)data[index];
        public int Size() => data.Count;
        public ISFSArray GetSFSArray(int index) => Get<SFSArray>(index);
        public ISFSObject GetSFSObject(int index) => Get<SFSObject>(index);
        public int GetInt(int index) => Get<int>(index);
        public string GetUtfString(int index) => Get<string>(index);
        public bool GetBool(int index) => Get<bool>(index);
        public void AddInt(int value) => data.Add(value);
        public void AddUtfString(string value) => data.Add(value);
        public void AddBool(bool value) => data.Add(value);
        public void AddSFSObject(SFSObject value) => data.Add(value);
        public void AddSFSArray(SFSArray value) => data.Add(value);
        public IEnumerator GetEnumerator() => data.GetEnumerator();
    }

    internal static class Codec
    {
        /// <summary>
        /// These type codes and BinaryWriter's length-prefixed strings differ from the SmartFox
        /// binary format (int, for one, has another code there), so bytes from ToBinary here and
        /// from the real client do not match.
        /// </summary>
        static readonly Type[] kinds = { null, typeof(bool), typeof(int), typeof(long), typeof(float), typeof(double), typeof(string),
            typeof(ByteArray), typeof(string[]), typeof(SFSObject), typeof(SFSArray) };

        internal static void Write(BinaryWriter w, object v)
        {
            int kind = Array.IndexOf(kinds, v?.GetType());
            if (kind < 0) throw new NotSupportedException("SFSObject cannot carry " + v.GetType());
            w.Write((byte)kind);
            switch (v)
            {
                case bool b: w.Write(b); break;
                case int i: w.Write(i); break;
                case long l: w.Write(l); break;
                case float f: w.Write(f); break;
                case double d: w.Write(d); break;
                case string s: w.Write(s); break;
                case ByteArray ba: w.Write(ba.Length); w.Write(ba.Bytes); break;
                case string[] a: w.Write(a.Length); foreach (var s in a) w.Write(s); break;
                case SFSObject o:
                    w.Write(o.data.Count);
                    foreach (var pair in o.data) { w.Write(pair.Key); Write(w, pair.Value); }
                    break;
                case SFSArray a: w.Write(a.data.Count); foreach (var e in a.data) Write(w, e); break;
            }
        }

        internal static object Read(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 1: return r.ReadBoolean();
                case 2: return r.ReadInt32();
                case 3: return r.ReadInt64();
                case 4: return r.ReadSingle();
                case 5: return r.ReadDouble();
                case 6: return r.ReadString();
                case 7: return new ByteArray(r.ReadBytes(r.ReadInt32()));
                case 8: return Enumerable.Range(0, r.ReadInt32()).Select(_ => r.ReadString()).ToArray();
                case 9:
                    var o = new SFSObject();
                    for (int n = r.ReadInt32(); n > 0; n--) o.data[r.ReadString()] = Read(r);
                    return o;
                case 10:
                    var a = new SFSArray();
                    for (int n = r.ReadInt32(); n > 0; n--) a.data.Add(Read(r));
                    return a;
                default: return null;
            }
        }

        // Byte arrays go to JSON as base64 text.
        internal static object Plain(object v) => v switch
        {
            SFSObject o => o.data.ToDictionary(p => p.Key, p => Plain(p.Value)),
            SFSArray a => a.data.Select(Plain).ToList(),
            ByteArray ba => ba.Bytes,
            _ => v,
        };

        internal static object FromJson(JToken t)
        {
            switch (t)
            {
                case JObject o:
                    var sfso = new SFSObject();
                    foreach (var p in o.Properties()) sfso.data[p.Name] = FromJson(p.Value);
                    return sfso;
                case JArray a:
                    var sfsa = new SFSArray();
                    foreach (var e in a) sfsa.data.Add(FromJson(e));
                    return sfsa;
                case JValue v when v.Type == JTokenType.Integer:
                    long l = v.Value<long>();
                    return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                case JValue v when v.Type == JTokenType.Float: return v.Value<double>();
                default: return ((JValue)t).Value;
            }
        }
    }
}
