// A plain stand-in for Stan's Assets' Facebook wrapper: it signs in the user that its caller sets (SPFacebook.user), and
// fails with an Error when none is set.
using System;

public class SPFacebook
{
    public static SPFacebook Instance = new SPFacebook();
    public static FB_UserInfo user;
    public static Action OnInitCompleteAction = delegate { };
    public static Action<FB_Result> OnAuthCompleteAction = delegate { };
    public static Action<FB_Result> OnUserDataRequestCompleteAction = delegate { };

    public bool IsInited { get; private set; }
    public bool IsLoggedIn { get; private set; }
    public FB_UserInfo userInfo { get; private set; }

    public void Init()
    {
        IsInited = true;
        OnInitCompleteAction();
    }

    public void Login(params string[] scopes)
    {
        IsLoggedIn = user != null;
        OnAuthCompleteAction(new FB_Result { Error = IsLoggedIn ? null : "No Facebook user signs in" });
    }

    public void LoadUserData()
    {
        userInfo = IsLoggedIn ? user : null;
        OnUserDataRequestCompleteAction(new FB_Result { Error = IsLoggedIn ? null : "Not signed in" });
    }
}

public class FB_Result
{
    public string Error;
    public bool IsSucceeded => Error == null;
}

public enum FB_ProfileImageSize { large, normal, small, square }

public class FB_UserInfo
{
    public string Id, Name, PhotoUrl;

    public string GetProfileUrl(FB_ProfileImageSize size) => PhotoUrl;

    // The game downloads the picture itself from GetProfileUrl; nothing is kept here.
    public void LoadProfileImage(FB_ProfileImageSize size) { }
}
