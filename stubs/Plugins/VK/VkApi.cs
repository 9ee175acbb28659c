// A plain stand-in for the VK plug-in: it signs in the user that the caller of the stand-in sets.
namespace com.playGenesis.VkUnityPlugin
{
    public class VkApi
    {
        public static VkApi VkApiInstance = new VkApi();
        public static TokenInfo currentToken = new TokenInfo();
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
