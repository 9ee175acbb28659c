/*
 * Runs the login scene: it connects to the game server through GameClient, then registers or signs
 * in the player through Google, VK, Facebook, a typed login and password, or a guest account tied
 * to the device. Each provider path fills the private name, login, password and id fields and sets
 * prov and EventKind, then ends in Reg or LoginEnter. The server answers in onLogin, which stores
 * the credentials for the next automatic login and asks for the profile. onReciveMe then starts a
 * sync whose progress Update shows until the Prefs queue is empty, after which OnGetPref loads the
 * next scene. INIT subscribes the handlers to GameClient, VK and Facebook events, and OnDestroy
 * removes those subscriptions.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Sfs2X.Entities.Data;
using com.playGenesis.VkUnityPlugin;
using UnityEngine.UI;

/// <summary>
/// Scene component whose handlers all share the credential fields below. Each provider flow
/// overwrites prov, EventKind and the credentials, so only one flow should be in progress at a
/// time.
/// </summary>
public class login : MonoBehaviour
{
    /// <summary>
    /// Profile image bytes sent with a registration. This is a PNG from the provider, a PNG of def
    /// for manual accounts, one byte for guests, or an empty array when a download fails.
    /// </summary>
    public byte[] photo;
    /// <summary>
    /// Credentials built by the active provider flow. Reg sends id_, pass_ and name_, LoginEnter
    /// sends id_ and pass_, and onLogin saves login_ and pass_ after a successful answer.
    /// </summary>
    private string name_;
    private string login_;
    private string pass_;
    private string email_;
    private string id_;
    /// <summary>
    /// Holds either "reg" or "login". The profile callbacks read it to choose between Reg and
    /// LoginEnter, so it must be set before the provider call starts.
    /// </summary>
    public string EventKind;
    /// <summary>
    /// Provider tag such as "gplus", "vk", "fb", "manual" or "guest". After a successful login it
    /// is saved as autologin and copied to GameSettings.provider, and AutoLogin matches the same
    /// strings.
    /// </summary>
    public string prov;
    /// <summary>
    /// Guards LoadGPlus so that repeated invokes do not start a second Google flow. The button
    /// press and the retry after server error "3" clear it first.
    /// </summary>
    private bool isLogging;

    /// <summary>
    /// Set by Reg so that only one registration request goes out. Error answers "1" and "3" in
    /// onLogin clear it, so a later attempt can register again.
    /// </summary>
    private bool isReged = false;
    public bool isGsucc = false;
    public bool isGameCenterSucc = false;

    /// <summary>
    /// Holds GameClient.Instance, cached in INIT, and stays null until INIT has run.
    /// </summary>
    private GameClient fox_;
    public GameObject reff;
    public GameObject provs;
    public GameObject VkButton;
    public GameObject FbButton;
    public GameObject bt_guest;
    public GameObject bt_gplus;
    public GameObject bt_gameCenter;
    public GameObject bt_offline;
    /// <summary>
    /// When true, a successful connection shows the provider buttons instead of logging in
    /// automatically, and the VK button registers instead of logging in.
    /// </summary>
    public bool but_is_enab = false;
    public string scene;

    public TextMesh text;
    /// <summary>
    /// Copied from GameClient.forceGuest in INIT. It makes AutoLogin end in a guest account
    /// whatever autologin holds.
    /// </summary>
    public bool forceGuest = false;
    /// <summary>
    /// Counts failed connection answers. The first failure retries once, and the second shows the
    /// offline button.
    /// </summary>
    public int countToConnect = 0;

    public float timeToReLogin = 0f;
    public int countToLogin = 0;
    /// <summary>
    /// Delay in seconds for the Invoke calls that start the automatic login steps after a
    /// connection.
    /// </summary>
    public float timeToLogin = 1.1f;
    /// <summary>
    /// Stays empty except during guest registration, where it carries a device-based id as the last
    /// argument of GameClient.Registration.
    /// </summary>
    private string loginID_ = string.Empty;

    public bool answerConnect;
    public bool provConnect;

    public VkApi vk;
    public bool isAutoGuest = false;

    public InputField iName;
    public InputField iLogin;
    public InputField iPass;
    public GameObject bt_mreg;
    public GameObject bt_mlog;
    public GameObject bt_mguest;
    public TextMesh error_name;
    public TextMesh error_login;
    public TextMesh error_pass;

    private bool isRegManual = false;
    public Texture2D def;
    /// <summary>
    /// Prepended to the typed login to form the manual account id, in both registration and login.
    /// </summary>
    public string manual_prefix;

    /// <summary>
    /// isFacebook and isManual are set per scene instance and replace the default startup branch in
    /// INIT. isFBdisabled skips the Facebook setup entirely.
    /// </summary>
    public bool isFBdisabled = false;
    public bool isFacebook = false;
    public bool isManual = false;
    public bool IsReciveSyncData = false;
    /// <summary>
    /// isSync starts when the profile arrives. maxCountPrefSync holds the Prefs queue length at
    /// that moment, and isEndSync makes the end-of-sync step in Update run only once.
    /// </summary>
    private bool isSync = false;
    private bool isEndSync = false;
    private int maxCountPrefSync = 0;
    public GameObject bt_logout;

    // Use this for initialization
    void Start()
    {
        GameClient.isReciveDataSave = false;
        
        // SocialServices runs on the next Invoke tick and INIT one second later. The handler
        // subscriptions made in INIT are therefore not in place during that first second.
        Invoke("SocialServices", 0.0f);
        Invoke("INIT", 1f);

        if (GameSettings.isFirstLaunch)
        {
            bt_logout.SetActive(false);
        }
	
        // The second check reads the static isFirstLaunch field at the bottom of this class, not
        // GameSettings.isFirstLaunch. It keeps this event to one per process.
        if(GameSettings.isFirstLaunch && !isFirstLaunch)
		{
			isFirstLaunch = true;
			gstat_manager.SetEventFirstLaunch("FirstLaunch","Logo Scene");
		}
    }

    void SocialServices()
    {
        if (GameSettings.isFirstLaunch && !isFirstGoogleInit)
        {
            isFirstGoogleInit = true;
            gstat_manager.SetEventFirstLaunch("1. Init Google", "Logo Scene");
        }

        bt_gameCenter.SetActive(false);

        print("GameServices " + NPBinding.GameServices.IsAvailable());
    }

    void INIT()
    {
	
        // Clears the session state left by a previous user before any login, so coming back to
        // this scene after a logout starts from zero.
        GameSettings.score = 0;
        GameSettings.user1.Reset();
        GameSettings.champID = 0;
        GameSettings.isMemberChamp = false;
        GameSettings.jackpotChamp = 0;
        GameSettings.champIDOpen = 0;
        GameSettings.country = "";

        LoadLang();

        // Google sign-in may already have succeeded earlier. In that case the Google+ button is
        // shown and LoadGPlus can run without authenticating again.
        this.isGsucc = GameSettings.isGplus;
        this.isGameCenterSucc = GameSettings.isGameCenter;

        if (this.isGsucc)
            bt_gplus.SetActive(true);

        fox_ = GameClient.Instance;
        // The handlers are attached before any Connection call below, because onConnection and
        // onLogin drive the rest of the flow.
        fox_.OnLoginAction += onLogin;
        fox_.OnReciveMe += onReciveMe;
        fox_.OnConnectionToServer += onConnection;
        fox_.OnReciveDataSave += OnReciveDataSave;
        forceGuest = GameClient.forceGuest;
        text.text = Localization.get("connecttoserver");

        print("Google+ " + isGsucc);
        // This is the default branch, taken when the scene is neither the Facebook variant nor the
        // manual variant.
        if (!isFacebook && !isManual)
        {
            // Both keys at 0 means there was no earlier game and no user switch. The player then
            // gets Google registration if Google is already signed in; otherwise onConnection
            // starts an automatic guest registration.
            if (PlayerPrefs.GetInt("firstgame") == 0 && PlayerPrefs.GetInt("ChangeUser") == 0)
            {
                if (isGsucc)
                {
                    fox_.Connection();
                    timeToReLogin = Time.time + 30;
                    provs.SetActive(false);
                    reff.SetActive(true);
                    prov = "gplus";
                    EventKind = "reg";
                    Invoke("LoadGPlus", timeToLogin);
                }
                else
                {
                    but_is_enab = false;
                    isAutoGuest = true;
                    fox_.Connection();
                    provs.SetActive(false);
                    reff.SetActive(true);
                }
            }
            else
            {
                // From here on ChangeUser is 1, so this outer else branch is taken on every later
                // start.
                if (PlayerPrefs.GetInt("ChangeUser") == 0)
                {
                    PlayerPrefs.SetInt("ChangeUser", 1);
                }


                // A saved provider makes onConnection call AutoLogin, because but_is_enab and
                // isAutoGuest are both false here. With nothing saved, ConButtons connects after
                // timeToLogin and the provider buttons are shown.
                string autologin = PlayerPrefs.GetString("autologin");
                if (autologin != string.Empty)
                {

                    fox_.Connection();
                }
                else
                {
                    but_is_enab = true;
                    Invoke("ConButtons", timeToLogin);
                }


            }
        }

        vk = VkApi.VkApiInstance;
        vk.LoggedIn += Vk_LoggedIn;
        vk.AccessDenied += Vk_AccessDenied;

        // Init is called only when the plugin is not yet initialised. The handlers go on static
        // events, which is why OnDestroy removes them.
        if (!isFBdisabled)
        {
            if (!SPFacebook.Instance.IsInited)
                SPFacebook.Instance.Init();

            SPFacebook.OnInitCompleteAction += OnInitFB;
            SPFacebook.OnAuthCompleteAction += OnAuthFB;
            SPFacebook.OnUserDataRequestCompleteAction += OnUserDataLoadedFB;
        }

        // In the Facebook variant, onConnection also invokes LoginFB after a successful
        // connection.
        if (isFacebook)
        {
            GameSettings.isFacebook = true;

            string autologin = PlayerPrefs.GetString("autologin");
            fox_.Connection();
        }

        // In the manual variant, only a saved manual or guest autologin connects at once, and
        // onConnection then calls AutoLogin. Any other value waits for the buttons.
        if (isManual)
        {
            string autologin = PlayerPrefs.GetString("autologin");
            if (autologin == "manual" || autologin == "guest")
            {
                fox_.Connection();
            }
            else
            {
                but_is_enab = true;
                Invoke("ConButtons", timeToLogin);
            }
        }
    }


    #region FB_functions
    /// <summary>
    /// Starts a Facebook login flow. OnAuthFB follows, and OnUserDataLoadedFB then calls LoginEnter
    /// because EventKind is "login".
    /// </summary>
    void LoginFB()
    {
        timeToReLogin = Time.time + 30;
        provs.SetActive(false);
        reff.SetActive(true);
        prov = "fb";
        EventKind = "login";
        SPFacebook.Instance.Login(new string[] { "email,publish_actions,user_friends", });
    }


    void onHideUnity(bool isUnityShown)
    {
        print("Фейсбук - " + isUnityShown);
    }
    #endregion

    //events//
    #region Events
    void OnDestroy()
    {
        // Removes every handler INIT attached, so these events no longer call into this destroyed
        // component.
        fox_.OnLoginAction -= onLogin;
        fox_.OnReciveMe -= onReciveMe;
        fox_.OnConnectionToServer -= onConnection;
        fox_.OnReciveDataSave -= OnReciveDataSave;

        if (SPFacebook.Instance != null)
        {
            SPFacebook.OnInitCompleteAction -= OnInitFB;
            SPFacebook.OnAuthCompleteAction -= OnAuthFB;
            SPFacebook.OnUserDataRequestCompleteAction -= OnUserDataLoadedFB;
        }

        vk.LoggedIn -= Vk_LoggedIn;
        vk.AccessDenied -= Vk_AccessDenied;
    }
    /// <summary>
    /// Final step of the flow, reached after Update requests prefs. It removes itself first, so a
    /// second GetPref answer cannot load the scene again.
    /// </summary>
    void OnGetPref()
    {
        GameClient.Instance.OnGetPref -= OnGetPref;

        GameClient.GetLike();

        if (GameSettings.isFirstLaunch && !isFirstPrefAnswer)
        {
            isFirstPrefAnswer = true;
            gstat_manager.SetEventFirstLaunch("2. Load Prefs", "Logo Scene");
        }

        if (GameSettings.isFirstLaunch && !isFirstLaunchLogin)
        {
            isFirstLaunchLogin = true;
            gstat_manager.SetEventFirstLaunch(prov, "LoginEvent");
        }

        // Loading the target scene ends this scene, which runs OnDestroy.
        Application.LoadLevel(scene);

    }

    void Update()
    {
        // The percentage comes from how much of the Prefs queue has drained, using integer math.
        // With 40 queued at the start and 10 left, 100 - (10 * 100) / 40 gives 75. The
        // maxCountPrefSync > 0 check avoids a division by zero when the queue started empty.
        if (isSync && maxCountPrefSync > 0 && !isEndSync)
        {
            text.text = "Синхрониация действий: " + (100 - ((Prefs.Instance.prefs.Count * 100) / maxCountPrefSync)) + " % ";
        }

        // Runs once, when the queue is empty. isEndSync is set first, then GetPref is requested,
        // and OnGetPref finishes the scene.
        if (isSync && Prefs.Instance.prefs.Count == 0 && !isEndSync)
        {
            isEndSync = true;

            if (GameSettings.isFirstLaunch && !isFirstPrefInit)
            {
                isFirstPrefInit = true;
                gstat_manager.SetEventFirstLaunch("1. Init Prefs", "Logo Scene");
            }

            GameClient.Instance.OnGetPref += OnGetPref;
            GameClient.Instance.GetPref();
        }

        // A button press is found by a 2D raycast from the click or touch point. Each button is
        // then tested with its own if.
        if (Input.GetMouseButtonDown(0))
        {

            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector3.forward);
            if (hit.collider != null)
            {
                if (hit.collider.gameObject == VkButton)
                {
                    timeToReLogin = Time.time + 30;
                    provs.SetActive(false);
                    reff.SetActive(true);

                    // but_is_enab is true only when the buttons were shown after a connection. In
                    // that case the press registers with VK; otherwise it logs in.
                    VKLoging(but_is_enab);
                }

                // Both the main guest button and the guest button on the manual panel start a
                // guest registration.
                if (hit.collider.gameObject == bt_guest || hit.collider.gameObject == bt_mguest)
                {
                    timeToReLogin = Time.time + 30;
                    provConnect = true;
                    provs.SetActive(false);
                    reff.SetActive(true);
                    regGuest();
                }

                if (hit.collider.gameObject == FbButton)
                {
                    timeToReLogin = Time.time + 30;
                    provs.SetActive(false);
                    reff.SetActive(true);
                    prov = "fb";
                    EventKind = "reg";

                    if (GameSettings.isFirstLaunch && !isFirstFbInit)
                    {
                        isFirstFbInit = true;

                        gstat_manager.SetEventFirstLaunch("1. Init FB", "Logo Scene");
                    }

                    // Init runs if it is needed. Then either a login starts, with its result
                    // arriving in OnAuthFB, or user data is requested directly when a session
                    // already exists.
                    if (!SPFacebook.Instance.IsInited)
                        SPFacebook.Instance.Init();

                    if (!SPFacebook.Instance.IsLoggedIn)
                    {
                        SPFacebook.Instance.Login(new string[] { "email,public_profile,user_friends", });
                    }
                    else
                    {

                        SPFacebook.Instance.LoadUserData();
                    }

                }
                if (hit.collider.gameObject == bt_gameCenter)
                {
                    timeToReLogin = Time.time + 30;
                    provs.SetActive(false);
                    reff.SetActive(true);
                    prov = "gameCenter";
                    EventKind = "reg";
                }
                if (hit.collider.gameObject == bt_gplus)
                {
                    timeToReLogin = Time.time + 30;
                    provs.SetActive(false);
                    reff.SetActive(true);
                    prov = "gplus";
                    EventKind = "reg";
                    // When Google is already signed in, isLogging is cleared so that the LoadGPlus
                    // guard lets this press through. Otherwise ACRR calls LoadGPlus after
                    // authentication, because prov is "gplus".
                    if (isGsucc)
                    {
                        isLogging = false;
                        LoadGPlus();
                    }
                    else
                        NPBinding.GameServices.LocalUser.Authenticate(new VoxelBusters.NativePlugins.LocalUser.AuthenticationCompletion(ACRR));      //Авторизация Google
                }

                if (hit.collider.gameObject == bt_mreg)
                {
                    timeToReLogin = Time.time + 30;
                    // CheckRegManual fills the error texts. If it fails, the button only plays its
                    // error animation and nothing is sent.
                    isRegManual = CheckRegManual();
                    if (isRegManual)
                    {
                        prov = "manual";
                        EventKind = "reg";

                        string rName = iName.text.Trim();
                        string rLogin = iLogin.text.Trim();
                        string rPass = iPass.text.Trim();

                        regManual(rName, rLogin, rPass);
                        provs.SetActive(false);
                        reff.SetActive(true);
                    }
                    else
                    {
                        bt_mreg.GetComponent<Animator>().SetTrigger("error");
                    }
                }

                if (hit.collider.gameObject == bt_mlog)
                {
                    timeToReLogin = Time.time + 30;
                    if (iPass.text.Trim().Length > 4 && iLogin.text.Trim().Length > 2)
                    {
                        prov = "manual";
                        EventKind = "login";

                        string rName = iName.text.Trim();
                        string rLogin = iLogin.text.Trim();
                        string rPass = iPass.text.Trim();

                        // This overload builds the same prefixed id and hashed password that
                        // regManual builds, so an account made with given input can log in with
                        // the same input.
                        loginManual(rLogin, rPass);
                        provs.SetActive(false);
                        reff.SetActive(true);
                    }
                    else
                    {
                        bt_mlog.GetComponent<Animator>().SetTrigger("error");
                    }
                }


                // Offline mode skips the server entirely and clears GameSettings.isFirstLaunch
                // before loading the main menu.
                if (hit.collider.gameObject == bt_offline)
                {
                    if (GameSettings.isFirstLaunch && !isFirstLaunchLogin)
                    {
                        isFirstLaunchLogin = true;
                        gstat_manager.SetEventFirstLaunch("Offline", "LoginEvent");
                    }
                    GameSettings.isFirstLaunch = false;
                    Application.LoadLevel("main_menu");
                }

                if (hit.collider.gameObject == bt_logout)
                {
                    prov = "";
                    EventKind = "";

                    // CancelInvoke drops every pending delayed step of this component, such as
                    // AutoLogin, LoginEnter, regGuest or LoadGPlus, so an earlier flow cannot fire
                    // after the logout.
                    CancelInvoke();
                    provs.SetActive(true);
                    reff.SetActive(false);
                    GameClient.LogOutUser();
                    // The reconnect goes back through onConnection, which picks the next step from
                    // but_is_enab and isAutoGuest.
                    GameClient.Instance.Connection();
                }
            }
        }
    }
    #endregion

    #region FB_Event
    void OnInitFB()
    {
        if (SPFacebook.Instance.IsLoggedIn)
        {
        }
    }
    /// <summary>
    /// A successful auth requests user data, which arrives in OnUserDataLoadedFB. An error brings
    /// back the provider buttons. Both branches can run on the same result.
    /// </summary>
    void OnAuthFB(FB_Result result)
    {
        if (SPFacebook.Instance.IsLoggedIn)
        {
            print("Вошли в FB: OnAuthFB");
            SPFacebook.Instance.LoadUserData();
        }

        if (result.Error != null)
        {
            provs.SetActive(true);
            reff.SetActive(false);

            if (GameSettings.isFirstLaunch && !isFirstFbAnswer)
            {
                isFirstFbAnswer = true;
                gstat_manager.SetEventFirstLaunch("2. Error FB", "Logo Scene");
            }
        }
    }

    /// <summary>
    /// Builds the Facebook credentials. id_ and login_ are "fb_id" plus the Facebook user id, and
    /// pass_ is the hash of that id with a constant suffix, so the same account always gets the
    /// same password.
    /// </summary>
    private void OnUserDataLoadedFB(FB_Result result)
    {
        if (result.IsSucceeded)
        {
            if (GameSettings.isFirstLaunch && !isFirstFbAnswer)
            {
                isFirstFbAnswer = true;
                gstat_manager.SetEventFirstLaunch("2. Load FB", "Logo Scene");
            }

            SPFacebook.Instance.userInfo.LoadProfileImage(FB_ProfileImageSize.square);

            id_ = "fb_id" + SPFacebook.Instance.userInfo.Id;
            login_ = this.id_;
            pass_ = GameSettings.CalculateMD5Hash(id_ + "<password-salt>");
            name_ = SPFacebook.Instance.userInfo.Name;

            // Registration waits for the photo: LoadFBPhoto calls Reg when the download ends,
            // whether or not it worked.
            if (EventKind == "reg")
            {
                string photoUrl = SPFacebook.Instance.userInfo.GetProfileUrl(FB_ProfileImageSize.large);
                StartCoroutine(LoadFBPhoto(photoUrl));
            }

            if (EventKind == "login")
            {
                LoginEnter();
            }

        }
        else
        {
            print(result.Error);
            text.text = Localization.get("failinFB");
            reff.SetActive(false);
            provs.SetActive(true);

            if (GameSettings.isFirstLaunch && !isFirstFbAnswer)
            {
                isFirstFbAnswer = true;
                gstat_manager.SetEventFirstLaunch("2. Error FB", "Logo Scene");
            }
        }
    }
    #endregion

    #region VK_Event
    /// <summary>
    /// A VK access refusal puts the screen back to the provider choice.
    /// </summary>
    void Vk_AccessDenied(object sender, ErrorInfo e)
    {
        reff.SetActive(false);
        provs.SetActive(true);
        text.text = Localization.get("failinVK");
    }

    /// <summary>
    /// The argument only picks reg or login. A player already logged in to VK skips the VK login
    /// and gets onLoggedIn called directly.
    /// </summary>
    void VKLoging(bool isRegVk)
    {
        if (isRegVk)
        {
            prov = "vk";
            EventKind = "reg";
        }
        else
        {
            prov = "vk";
            EventKind = "login";
        }

        if (!vk.isUserLoggedIn)
        {
            vk.Login();
        }
        else
        {
            vk.onLoggedIn();
        }
    }

    /// <summary>
    /// Every VK login ends in LoadVK, which reads the profile and then registers or logs in
    /// according to EventKind.
    /// </summary>
    void Vk_LoggedIn()
    {
        LoadVK();
    }
    #endregion

    /// <summary>
    /// Delayed connection used when the provider buttons are to be shown. onConnection sees
    /// but_is_enab and reveals them.
    /// </summary>
    void ConButtons()
    {
        fox_.Connection();
    }

    /// <summary>
    /// Handles the connection answer from GameClient. On success, the next step depends on the
    /// mode: show the buttons, run AutoLogin, or register a guest, each after timeToLogin. On
    /// failure, the first answer retries once and the second leaves only the offline button. For
    /// example, two failures take countToConnect from 0 to 2, with one retry between them.
    /// </summary>
    void onConnection(bool state)
    {
        answerConnect = true;
        timeToReLogin += Time.time + 10;
        if (state)
        {

            countToConnect = 0;

            if (but_is_enab)
            {
                if (reff != null)
                    reff.SetActive(false);
                if (provs != null)
                    provs.SetActive(true);
            }
            else if (!isAutoGuest)
            {
                Invoke("AutoLogin", timeToLogin);
            }
            else
            {
                timeToReLogin = Time.time + 30;
                prov = "guest";
                EventKind = "reg";
                Invoke("regGuest", timeToLogin);
            }

            // The Facebook variant starts LoginFB in addition to the branch above.
            if (isFacebook)
            {
                Invoke("LoginFB", timeToLogin);
            }

            if (text != null)
                text.text = Localization.get("connected");
        }
        else
        {
            if (provs.activeSelf)
                provs.SetActive(false);
            reff.SetActive(true);
            text.text = Localization.get("connectedfail");

            if (countToConnect < 1)
            {
                GameSettings.fox.Connection();
            }
            countToConnect++;
            if (countToConnect == 2)
            {
                provs.SetActive(false);
                reff.SetActive(false);
                bt_offline.SetActive(true);
            }


        }

    }

    /// <summary>
    /// Replays the saved provider. The ifs are independent, so the forceGuest block at the end can
    /// run after one of them. With autologin "guest" and forceGuest set, the first guest branch is
    /// skipped and the last block calls loginGuest, so it runs only once.
    /// </summary>
    void AutoLogin()
    {
        //Авто логин

        reff.SetActive(true);
        string AutoLogin = PlayerPrefs.GetString("autologin");

        if (AutoLogin == "gplus")
        {
            EventKind = "login";
            prov = "gplus";
            text.text = Localization.get("loginwithGoogle");

            if (isGsucc)
                Invoke("LoadGPlus", 1f);
            else
                NPBinding.GameServices.LocalUser.Authenticate(new VoxelBusters.NativePlugins.LocalUser.AuthenticationCompletion(ACRR));      //Авторизация Google
        }

        if (AutoLogin == "vk")
        {
            EventKind = "login";
            prov = "vk";
            VKLoging(false);
        }

        if (AutoLogin == "gameCenter")
        {
            EventKind = "login";
            prov = "gameCenter";
            if (isGameCenterSucc)
                Invoke("LoadGameCenter", 2f);
        }

        if (AutoLogin == "fb")
        {
            EventKind = "login";
            prov = "fb";

            if (!SPFacebook.Instance.IsLoggedIn)
            {
                SPFacebook.Instance.Login(new string[] { "email,public_profile,user_friends", });
            }
            else
            {

                SPFacebook.Instance.LoadUserData();
            }
        }

        if (AutoLogin == "guest" && !forceGuest)
        {
            loginGuest();
        }

        // An empty autologin shows the buttons, unless a registration has already started.
        if (AutoLogin == string.Empty && EventKind != "reg")
        {
            provs.SetActive(true);
            reff.SetActive(false);
        }
        if (AutoLogin == ("manual"))
        {
            loginManual();
        }

        if (forceGuest)
        {
            if (AutoLogin != "guest")
            {
                regGuest();
            }
            else
            {
                loginGuest();
            }
        }
    }

    /// <summary>
    /// Manual login from stored credentials. id_ and pass_ come straight from the saved loginto and
    /// passto values, with no prefix or hash added, because onLogin saved them already prefixed and
    /// hashed.
    /// </summary>
    void loginManual()
    {
        provConnect = true;
        EventKind = "login";
        prov = "manual";
        login_ = PlayerPrefs.GetString("loginto");
        id_ = PlayerPrefs.GetString("loginto");
        pass_ = PlayerPrefs.GetString("passto");
        name_ = login_;

        text.text = Localization.get("manualLogin");
        Invoke("LoginEnter", 1f);
    }

    void loginManual(string rLogin, string rPass)
    {
        provConnect = true;
        EventKind = "login";
        prov = "manual";
        login_ = manual_prefix + rLogin;
        id_ = login_;
        // Only the hash of the typed password with a constant suffix is kept; the plain text is
        // not stored in any field.
        pass_ = GameSettings.CalculateMD5Hash(rPass + "<password-salt>");
        name_ = login_;

        text.text = Localization.get("manualLogin");
        Invoke("LoginEnter", 1f);
    }

    // A name, and a login and password as long as the login button asks; each problem shows in its error text.
    bool CheckRegManual()
    {
        error_name.text = iName.text.Trim().Length > 0 ? "" : Localization.get("id_error_name");
        error_login.text = iLogin.text.Trim().Length > 2 ? "" : Localization.get("id_error_login");
        error_pass.text = iPass.text.Trim().Length > 4 ? "" : Localization.get("id_error_pass");
        return error_name.text + error_login.text + error_pass.text == "";
    }

    /// <summary>
    /// Manual registration uses the def texture as the photo and sends through Reg, so isReged must
    /// be clear for the request to go out.
    /// </summary>
    void regManual(string rName, string rLogin, string rPass)
    {
        provConnect = true;
        EventKind = "reg";
        prov = "manual";
        text.text = Localization.get("id_registration");

        login_ = manual_prefix + rLogin;
        pass_ = GameSettings.CalculateMD5Hash(rPass + "<password-salt>");
        id_ = login_;
        name_ = rName;

        photo = def.EncodeToPNG();

        Reg();
    }

    /// <summary>
    /// Guest login with the credentials saved after the guest account was created. LoginEnter runs
    /// one second later.
    /// </summary>
    void loginGuest()
    {
        provConnect = true;
        EventKind = "login";
        prov = "guest";
        login_ = PlayerPrefs.GetString("loginto");
        id_ = PlayerPrefs.GetString("loginto");
        pass_ = PlayerPrefs.GetString("passto");
        name_ = login_;

        text.text = Localization.get("loginwithGuest");
        Invoke("LoginEnter", 1f);
    }

    /// <summary>
    /// Guest registration sends empty credentials and a device-based loginID_. The server creates
    /// the account, and onLogin then logs in with the login and password it returns.
    /// </summary>
    void regGuest()
    {
        provConnect = true;
        EventKind = "reg";
        prov = "guest";

        text.text = Localization.get("regwithGuest");
        login_ = string.Empty;
        pass_ = string.Empty;
        id_ = string.Empty;
        name_ = string.Empty;

        loginID_ = "GuT_" + SystemInfo.deviceUniqueIdentifier;

        photo = new byte[1];
        Reg();
    }


    /// <summary>
    /// The profile has arrived. The provider is recorded, and the current Prefs queue length
    /// becomes the baseline for the progress that Update shows.
    /// </summary>
    void onReciveMe()
    {
        GameSettings.provider = this.prov;

        isSync = true;
        maxCountPrefSync = Prefs.Instance.prefs.Count;
        text.text = Localization.get("id_synchronization");
    }

    void OnReciveDataSave()
    {
        IsReciveSyncData = true;
        GameClient.GetScoreChamp(0);
    }


    /// <summary>
    /// Server answer to Login or Registration.
    /// </summary>
    void onLogin(SFSObject evts)
    {
        if (evts.GetBool("islogin"))
        {
            answerConnect = false;
            // The provider is saved as autologin on every successful answer, so AutoLogin takes
            // the same path on the next start.
            Prefs.SetString("autologin", this.prov);

            if (evts.GetBool("new"))
            {

                login_ = evts.GetUtfString("login");
                pass_ = evts.GetUtfString("pass");

                // A new guest account is not used as it is. Its server-issued login and password
                // are saved, the session is closed, and loginGuest logs in again one second later;
                // that answer comes back here with new set to false.
                if (this.prov == "guest")
                {
                    Prefs.SetString("loginto", login_);
                    Prefs.SetString("passto", pass_);

                    GameClient.LogOutUser();
                    loginGuest();
                    return;
                }
            }

            // For an existing guest, the server's login replaces the local one, and that is the
            // login saved below.
            if (this.prov == "guest")
            {
                login_ = evts.GetUtfString("login");
                print("LoginTO: " + evts.GetUtfString("login"));
            }

            Prefs.SetString("loginto", login_);
            Prefs.SetString("passto", pass_);

            // The credentials are also copied into static GameClient fields before LoadMe, whose
            // answer arrives in onReciveMe.
            GameClient.isLoginUser = true;
            GameClient.passUser = pass_;
            GameClient.loginUser = login_;

            text.text = Localization.get("loadprofile");

            if (GameSettings.isFirstLaunch && !isFirstLoginAnswer)
            {
                isFirstLoginAnswer = true;
                gstat_manager.SetEventFirstLaunch("2. Load Login", "Logo Scene");
            }

            GameClient.LoadMe();
            print("LoadMe ...");
        }
        else
        {
            // Error codes are compared as strings. Each branch below returns the player to a state
            // from which they can try again.
            string error = evts.GetUtfString("error");

            if (GameSettings.isFirstLaunch && !isFirstLoginError)
            {
                isFirstLoginError = true;
                gstat_manager.SetEventFirstLaunch("2. Error Login (" + error + ")(" + prov + ")(" + EventKind + ")", "Logo Scene");
            }

            // Code "3" switches the flow to registration with the same provider. isLogging and
            // isReged are cleared so that LoadGPlus and Reg may run again. Manual accounts only
            // get the buttons back.
            if (error.Equals("3"))
            {
                timeToReLogin = Time.time + 30;
                text.text = Localization.get("usernotExt");
                EventKind = "reg";
                isLogging = false;
                isReged = false;

                if (this.prov == "gplus")
                {
                    Invoke("LoadGPlus", 1f);
                }

                if (this.prov == "guest")
                {
                    Invoke("regGuest", 1f);
                }

                if (this.prov == "vk")
                {
                    VKLoging(true);
                }

                if (this.prov == "fb")
                {
                    provs.SetActive(false);
                    reff.SetActive(true);
                    prov = "fb";
                    EventKind = "reg";
                    SPFacebook.Instance.Login(new string[] { "email,publish_actions,user_friends", });
                }

                if (this.prov == "manual")
                {
                    provs.SetActive(true);
                }

            }

            // Code "2" shows the guest failure text and restores the provider buttons.
            if (error.Equals("2"))
            {

                text.text = Localization.get("failloginGuest");
                timeToReLogin = Time.time + 10;
                if (provs != null)
                    provs.SetActive(true);
                if (reff != null)
                    reff.SetActive(false);
            }

            // Code "1" clears isReged and shows the bad login text, or the user-exists text when a
            // manual registration was sent.
            if (error.Equals("1"))
            {
                provs.SetActive(true);
                isReged = false;
                text.text = Localization.get("badloginpass");

                if (this.prov == "manual" && EventKind == "reg")
                {
                    text.text = Localization.get("id_userexist");
                }
                else if (this.prov == "manual" && EventKind == "login")
                {
                    text.text = Localization.get("badloginpass");
                }

                timeToReLogin = Time.time + 10;
            }

        }
    }

    /// <summary>
    /// Sends the current id_ and pass_, so callers must fill them first. The answer comes back in
    /// onLogin.
    /// </summary>
    void LoginEnter()
    {
       if (GameSettings.isFirstLaunch && !isFirstLoginInit)
       {
		    isFirstLoginInit = true;
            gstat_manager.SetEventFirstLaunch("1. Init Login", "Logo Scene");
		}
		
        GameClient.Login(this.id_, this.pass_);
    }

    /// <summary>
    /// Sends one registration with the current fields. Later calls do nothing until onLogin clears
    /// isReged.
    /// </summary>
    void Reg() //регистрация все провайдеров
    {
        if (!isReged)
        {
            if (GameSettings.isFirstLaunch && !isFirstLoginInit)
            {
                isFirstLoginInit = true;
                gstat_manager.SetEventFirstLaunch("1. Init Reg", "Logo Scene");
            }
            isReged = true;

            print(loginID_);
            GameClient.Registration(this.id_, this.pass_, this.name_, this.photo, string.Empty, loginID_);
        }
    }


    /// <summary>
    /// Google authentication result. On success it shows the Google+ button and continues to
    /// LoadGPlus only while a Google flow is in progress (prov is "gplus"). On failure it only
    /// reports analytics.
    /// </summary>
    void ACRR(bool success, string error)
    {
        print("ACRR");
        if (success)
        {
            isGsucc = true;
            GameSettings.isGplus = isGsucc;
            if (isGsucc)
                bt_gplus.SetActive(true);

            if (prov == "gplus")
                Invoke("LoadGPlus", 1f);

            if (GameSettings.isFirstLaunch && !isFirstGoogleAnswer)
            {
                isFirstGoogleAnswer = true;
                gstat_manager.SetEventFirstLaunch("2. Load Google", "Logo Scene");
            }
        }
        else
        {
            if (GameSettings.isFirstLaunch && !isFirstGoogleAnswer)
            {
                isFirstGoogleAnswer = true;
                gstat_manager.SetEventFirstLaunch("2. Error Google (" + error + ")", "Logo Scene");
            }
        }
    }


    //Подгрузка профиля //////////////////////////////////////////


    public void LoadVK()
    {
        if (GameSettings.isFirstLaunch && !isFirstVkInit)
        {
            isFirstVkInit = true;
            gstat_manager.SetEventFirstLaunch("1. Init VK", "Logo Scene");
        }

        isLogging = true;
        // Requests the current user's profile, including the photo_200 field. The response goes to
        // LoadedProfVK.
        string invokeString = "users.get?fields=photo_200&name_case=Nom";
        vk.Call(invokeString, LoadedProfVK);

        if (provs != null)
            provs.SetActive(false);
        if (reff != null)
            reff.SetActive(true);
    }


    /// <summary>
    /// Handles the VK profile answer. The JSON body's response array holds one user object, and
    /// both modes build the same credentials: id_ and login_ are "vk_id" plus the VK id, and pass_
    /// is the hash of that id with a constant suffix. For example, id 123 gives "vk_id123".
    /// Registration then waits for LoadVkPhoto, while login calls LoginEnter at once.
    /// </summary>
    void LoadedProfVK(VkResponseRaw arg1, object[] arg2)
    {
        if (arg1.ei == null)
        {
            if (GameSettings.isFirstLaunch && !isFirstVkAnswer)
            {
                isFirstVkAnswer = true;
                gstat_manager.SetEventFirstLaunch("2. Load VK", "Logo Scene");
            }

            provConnect = true;
            timeToReLogin = Time.time + 30;
            var N = Facebook.MiniJSON.Json.Deserialize(arg1.text) as Dictionary<string, object>;
            var dataList = (List<object>)N["response"];
            var valueList = (Dictionary<string, object>)dataList[0];

            if (EventKind == "reg")
            {
                string name, last_name;

                name = "";
                last_name = "";

                if (valueList.ContainsKey("first_name"))
                {
                    name = valueList["first_name"].ToString();
                }

                if (valueList.ContainsKey("last_name"))
                {
                    last_name = valueList["last_name"].ToString();
                }

                // A missing name part stays empty. A first name alone leaves a trailing space, and
                // no name parts at all give a single space.
                name_ = name + " " + last_name;
                id_ = "vk_id" + valueList["id"].ToString();
                login_ = id_;
                pass_ = GameSettings.CalculateMD5Hash(id_ + "<password-salt>");

                string ph = string.Empty;

                if (valueList.ContainsKey("photo_200"))
                {
                    ph = valueList["photo_200"].ToString();
                }

                StartCoroutine(LoadVkPhoto(ph));
            }

            if (EventKind == "login")
            {
                string name, last_name;

                name = "";
                last_name = "";

                if (valueList.ContainsKey("first_name"))
                {
                    name = valueList["first_name"].ToString();
                }

                if (valueList.ContainsKey("last_name"))
                {
                    last_name = valueList["last_name"].ToString();
                }

                name_ = name + " " + last_name;
                id_ = "vk_id" + valueList["id"].ToString();
                login_ = id_;
                pass_ = GameSettings.CalculateMD5Hash(id_ + "<password-salt>");
                LoginEnter();
            }
        }
        else
        {
            text.text = Localization.get("failloadprofile");
            if (provs != null)
                provs.SetActive(true);
            if (reff != null)
                reff.SetActive(false);

            if (GameSettings.isFirstLaunch && !isFirstVkAnswer)
            {
                isFirstVkAnswer = true;
                gstat_manager.SetEventFirstLaunch("2. Error VK", "Logo Scene");
            }
        }
    }


    /// <summary>
    /// Google profile step. It does nothing while isLogging is set, and until NPBinding returns a
    /// local user it retries every second. Registration waits for the avatar: GetImageAsync calls
    /// Reg with the PNG, or with an empty array when no texture came back.
    /// </summary>
    public void LoadGPlus()
    {
        if (!isLogging)
        {
            VoxelBusters.NativePlugins.LocalUser user = NPBinding.GameServices.LocalUser;
            if (user != null)
            {
                isLogging = true;
                if (EventKind == "reg")
                {
                    provConnect = true;
                    name_ = user.Name;
                    id_ = "g_id" + user.Identifier;
                    login_ = id_;
                    pass_ = GameSettings.CalculateMD5Hash(id_ + "<password-salt>");
                    user.GetImageAsync(delegate (Texture2D texture, string error)
                    {
                        if (texture != null)
                        {
                            photo = texture.EncodeToPNG();
                        }
                        else
                        {
                            photo = new byte[0];
                        }
                        Reg();

                    });

                }
                if (EventKind == "login")
                {
                    provConnect = true;
                    name_ = user.Name;
                    id_ = "g_id" + user.Identifier;
                    login_ = id_;
                    pass_ = GameSettings.CalculateMD5Hash(id_ + "<password-salt>");
                    LoginEnter();
                }
            }
            else
            {
                Invoke("LoadGPlus", 1f);
            }
        }
    }


    /// <summary>
    /// Downloads the Facebook photo, crops it square and registers. A failed download still
    /// registers, with an empty photo.
    /// </summary>
    public IEnumerator LoadFBPhoto(string url)
    {
        WWW www = new WWW(Uri.EscapeUriString(url));

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D squareTexture = QuadTexture(www.texture);

            photo = squareTexture.EncodeToPNG();
            Reg();
        }
        else
        {
            photo = new byte[0];
            Reg();
        }

    }

    /// <summary>
    /// Crops the image to a square. For example, a 200 by 300 image gives kvadr 200 and copies the
    /// 200 by 200 block starting at pixel (0,0), which is the bottom-left corner in Unity's pixel
    /// order. A square input is returned unchanged.
    /// </summary>
    private Texture2D QuadTexture(Texture2D input)
    {
        int kvadr = 0;

        if (input.width < input.height)
            kvadr = input.width;

        if (input.width > input.height)
            kvadr = input.height;

        if (input.width == input.height)
            return input;

        Texture2D tt = new Texture2D(kvadr, kvadr);

        Color[] pix = input.GetPixels(0, 0, kvadr, kvadr);
        tt.SetPixels(pix);

        return tt;
    }

    /// <summary>
    /// Works like LoadFBPhoto, but keeps the VK image uncropped.
    /// </summary>
    public IEnumerator LoadVkPhoto(string url)
    {
        WWW www = new WWW(Uri.EscapeUriString(url));

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            photo = www.texture.EncodeToPNG();
            Reg();
        }
        else
        {
            photo = new byte[0];
            Reg();
        }

    }


    /// <summary>
    /// Picks the interface language. With no saved lang, the system language is used if it is one
    /// of eight supported languages, otherwise English. A saved code is mapped directly, and
    /// Portuguese can only come from a saved "Port".
    /// </summary>
    void LoadLang()
    {
        if (PlayerPrefs.GetString("lang") == "")
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Russian:
                    Localization.default_language = SystemLanguage.Russian;
                    break;
                case SystemLanguage.English:
                    Localization.default_language = SystemLanguage.English;
                    break;
                case SystemLanguage.Czech:
                    Localization.default_language = SystemLanguage.Czech;
                    break;
                case SystemLanguage.German:
                    Localization.default_language = SystemLanguage.German;
                    break;
                case SystemLanguage.Spanish:
                    Localization.default_language = SystemLanguage.Spanish;
                    break;
                case SystemLanguage.Ukrainian:
                    Localization.default_language = SystemLanguage.Ukrainian;
                    break;
                case SystemLanguage.Slovak:
                    Localization.default_language = SystemLanguage.Slovak;
                    break;
                case SystemLanguage.French:
                    Localization.default_language = SystemLanguage.French;
                    break;
                default:
                    Localization.default_language = SystemLanguage.English;
                    break;
            }
            return;
        }

        switch (PlayerPrefs.GetString("lang"))
        {
            case "Rus":
                Localization.default_language = SystemLanguage.Russian;
                break;
            case "Eng":
                Localization.default_language = SystemLanguage.English;
                break;
            case "Cze":
                Localization.default_language = SystemLanguage.Czech;
                break;
            case "Ger":
                Localization.default_language = SystemLanguage.German;
                break;
            case "Spa":
                Localization.default_language = SystemLanguage.Spanish;
                break;
            case "Ukr":
                Localization.default_language = SystemLanguage.Ukrainian;
                break;
            case "Port":
                Localization.default_language = SystemLanguage.Portuguese;
                break;
            case "Slovak":
                Localization.default_language = SystemLanguage.Slovak;
                break;
            case "French":
                Localization.default_language = SystemLanguage.French;
                break;
            default:
                Localization.default_language = SystemLanguage.English;
                break;
        }
    }

    
    /// <summary>
    /// These flags are static, so each first-launch analytics event fires at most once per process
    /// even when this scene is loaded again. Each flag pairs with one SetEventFirstLaunch call.
    /// </summary>
    public static bool isFirstLaunch = false;
    public static bool isFirstLaunchLogin = false;
    public static bool isFirstGoogleInit = false;
    public static bool isFirstGoogleAnswer = false;
    public static bool isFirstFbInit = false;
    public static bool isFirstFbAnswer = false;
    public static bool isFirstVkInit = false;
    public static bool isFirstVkAnswer = false;
    public static bool isFirstLoginInit = false;
    public static bool isFirstLoginAnswer = false;
    public static bool isFirstLoginError = false;
    public static bool isFirstPrefInit = false;
    public static bool isFirstPrefAnswer = false;
}
