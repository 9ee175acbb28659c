// A placeholder for the Facebook SDK's namespace, which the game imports without using.
namespace Facebook.Unity
{
    public class FacebookPlaceholder { }
}
