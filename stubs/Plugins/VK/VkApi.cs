// A plain stand-in for the VK plug-in: it signs in the user that the caller of the stand-in sets (VkApi.user; access is
// denied when none is), and answers users.get, groups.isMember and groups.join from that user and the communities it
// keeps, as VK's JSON text.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace com.playGenesis.VkUnityPlugin
{
    public class VkApi
    {
        public static VkApi VkApiInstance = new VkApi();
        public static TokenInfo currentToken = new TokenInfo();
        public static VkUser user;

        public bool isUserLoggedIn { get; private set; }
        public event Action LoggedIn;
        public event EventHandler<ErrorInfo> AccessDenied;

        public void Login()
        {
            if (user == null)
            {
                AccessDenied?.Invoke(this, new ErrorInfo());
                return;
            }
            isUserLoggedIn = true;
            currentToken.user_id = user.id.ToString();
            onLoggedIn();
        }

        public void onLoggedIn() => LoggedIn?.Invoke();

        // request is "method?name=value&...".
        public void Call(string request, Action<VkResponseRaw, object[]> callback, object[] data = null)
        {
            string method = request.Split('?')[0];
            var query = request.Contains('?') ? request.Split('?')[1].Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
            object response = null;
            if (isUserLoggedIn && method == "users.get")
                response = new[] { user };
            if (isUserLoggedIn && method == "groups.isMember")
                response = user.groups.Contains(query["group_id"]) ? 1 : 0;
            if (isUserLoggedIn && method == "groups.join")
            {
                user.groups.Add(query["group_id"]);
                response = 1;
            }
            callback(response == null ? new VkResponseRaw { ei = new ErrorInfo() } : new VkResponseRaw { text = JsonConvert.SerializeObject(new { response }, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) }, data);
        }
    }

    public class VkUser
    {
        public long id;
        public string first_name, last_name, photo_200;
        [JsonIgnore] public HashSet<string> groups = new HashSet<string>();
    }

    public class TokenInfo
    {
        public string user_id = "";
    }

    public class VkResponseRaw
    {
        public string text;
        public ErrorInfo ei;
    }

    public class ErrorInfo { }
}
