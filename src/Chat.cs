using System.Collections.Generic;

/// <summary>
/// The global chat: the messages the server pushes to every player.
/// </summary>
public class Chat
{
    public class Message
    {
        public string id, text, lang, login, name;
        public int level, likes;
        public bool isBid;
    }

    public static List<Message> messages = new List<Message>();

    public static void AddMessage(string id, string text, string lang, string login, string name, int level, int likes, bool isBid)
    {
        messages.Add(new Message { id = id, text = text, lang = lang, login = login, name = name, level = level, likes = likes, isBid = isBid });
    }
}
