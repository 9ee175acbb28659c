/*
 * Launches the logo scene against the test server, or against port 1 where nothing answers, and
 * drives the login component. It covers first-launch guest registration, automatic login with the
 * stored provider, manual login and registration with their input checks, VK, Facebook and Google
 * sign-in, the offline fallback, logout and the language of texts. Tests seed accounts straight
 * into the server, type into the input fields, tap buttons and wait for main_menu. They then
 * compare the server's stored account with what the game sent.
 */
using System.Globalization;
using System.Linq;
using com.playGenesis.VkUnityPlugin;
using SmartFoxServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The sign-in screen on the logo scene as the start builds it, against the server stand-in.
    public class LoginTests : OnlineTest
    {
        /// <summary>
        /// Looked up on each use, because every scene load replaces the component.
        /// </summary>
        static login Login => Object.FindObjectOfType<login>();

        void Launch(bool withServer = true)
        {
            if (withServer) server.Start();
            // Without a server the port is 1, so connecting fails.
            Host.Scenes.Port = withServer ? server.Port : 1;
            Application.LoadLevel("logo");
            EngineLoop.Frame();
        }

        Account Seed(string login, string pass)
        {
            // Ids start at 100 and grow with the account count, so seeded ids never repeat.
            var account = new Account { Id = 100 + server.Accounts.Count, Login = login, Pass = pass, Name = "Ann" };
            server.Accounts.Add(account);
            return account;
        }

        /// <summary>
        /// The stored password form: the MD5 of the secret with the game's salt appended. It is
        /// also used for social accounts, with the login as the secret.
        /// </summary>
        static string Md5(string secret) => GameSettings.CalculateMD5Hash(secret + "<password-salt>");

        // A player who has launched before and chooses a provider.
        void LaunchToTheButtons()
        {
            // ChangeUser 1 marks a player who has launched before, so no guest is registered
            // automatically.
            PlayerPrefs.SetInt("ChangeUser", 1);
            Launch();
            Until(() => Login.provs.activeSelf && GameClient.isConnnected);
        }

        void Type(string name, string login, string pass) => (Login.iName.text, Login.iLogin.text, Login.iPass.text) = (name, login, pass);

        static void Reached() => Until(() => Application.loadedLevelName == "main_menu", 10);

        [Fact]
        public void FirstLaunchRegistersAGuestAndGoesOn()
        {
            GameSettings.isFirstLaunch = true;
            Launch();
            Reached();
            var guest = server.Accounts.Single();
            Assert.True(guest.Guest);
            // The guest's generated credentials are kept locally as loginto and passto, and
            // autologin "guest" is saved both locally and in the account's server prefs.
            Assert.Equal((guest.Login, guest.Pass), (PlayerPrefs.GetString("loginto"), PlayerPrefs.GetString("passto")));
            Assert.Equal(guest.Login, GameSettings.user1.login);
            Assert.Equal("guest", PlayerPrefs.GetString("autologin"));
            Assert.Equal("guest", guest.Prefs["autologin"].GetUtfString("value"));
            // The prefs waiting to go to the server must all be sent.
            Until(() => Prefs.Instance.prefs.Count == 0);
        }

        [Theory]
        [InlineData("guest")]
        [InlineData("manual")]
        [InlineData("vk")]
        public void NextLaunchLogsInWithTheStoredAccount(string provider)
        {
            // VK logs in as vk_id77, matching user id 77, with the MD5 of that login as its
            // password. The other providers use the stored m_ann / pw.
            var account = provider == "vk" ? Seed("vk_id77", Md5("vk_id77")) : Seed("m_ann", "pw");
            VkApi.user = new VkUser { id = 77 };
            PlayerPrefs.SetInt("ChangeUser", 1);
            PlayerPrefs.SetString("autologin", provider);
            PlayerPrefs.SetString("loginto", "m_ann");
            PlayerPrefs.SetString("passto", "pw");
            Launch();
            Reached();
            Assert.Equal(account.Login, GameSettings.user1.login);
        }

        [Fact]
        public void ManualLoginChecksThenLogsIn()
        {
            Seed("m_ann", Md5("secret"));
            LaunchToTheButtons();
            var errors = Login.bt_mlog.GetComponent<Animator>().triggers;
            // Login "an" and password "1234" are each too short, so each tap only fires the error
            // trigger and sends nothing.
            Type("", "an", "secret");
            Tap(Login.bt_mlog);
            Type("", "ann", "1234");
            Tap(Login.bt_mlog);
            Assert.Equal(new[] { "error", "error" }, errors);
            EngineLoop.Run(1.2f);
            Assert.False(GameClient.isLogin);
            Type("", "ann", "wrong");
            Tap(Login.bt_mlog);
            // Typed "ann" logs in as m_ann: manual logins carry the m_ prefix on the server.
            Until(() => Login.text.text == "Wrong login or password");
            Type("", "bob", "secret");
            Tap(Login.bt_mlog);
            Until(() => Login.text.text == "No such user");
            Type("", "ann", "secret");
            Tap(Login.bt_mlog);
            Reached();
            Assert.Equal("m_ann", GameSettings.user1.login);
        }

        [Fact]
        public void ManualRegistrationChecksThenRegisters()
        {
            Seed("m_bob", "x");
            LaunchToTheButtons();
            Type("", "ann", "secret");
            Tap(Login.bt_mreg);
            // Only the empty name is reported, since "ann" and "secret" pass their length checks.
            Assert.Equal(("Enter a name", "", ""), (Login.error_name.text, Login.error_login.text, Login.error_pass.text));
            Type("Ann", "an", "1234");
            Tap(Login.bt_mreg);
            // The minimums are 3 characters for the login and 5 for the password.
            Assert.Equal(("", "The login needs 3 characters or more", "The password needs 5 characters or more"), (Login.error_name.text, Login.error_login.text, Login.error_pass.text));
            Assert.Equal(new[] { "error", "error" }, Login.bt_mreg.GetComponent<Animator>().triggers);
            Type("Bob", "bob", "secret");
            Tap(Login.bt_mreg);
            // "bob" becomes m_bob, which is already seeded.
            Until(() => Login.text.text == "This user already exists");
            Type("Ann", "ann", "secret");
            Tap(Login.bt_mreg);
            Reached();
            var ann = server.Accounts.Single(a => a.Login == "m_ann");
            Assert.Equal(("Ann", Md5("secret")), (ann.Name, ann.Pass));
            // Registration also uploads a photo that decodes as an image.
            Assert.True(new Texture2D(1, 1).LoadImage(ann.Photo));
        }

        [Fact]
        public void VkSignsInAndRegisters()
        {
            LaunchToTheButtons();
            Tap(Login.VkButton);
            // Without a VK user the sign-in fails and the provider buttons stay shown.
            Assert.Equal("VK sign-in failed", Login.text.text);
            Assert.True(Login.provs.activeSelf);
            // A successful sign-in stores login vk_id plus the id, the first and last names
            // joined, and the photo fetched from the served PNG.
            VkApi.user = new VkUser { id = 77, first_name = "Ivan", last_name = "Petrov", photo_200 = Serve(Png(3, 2)) };
            Tap(Login.VkButton);
            Reached();
            var ivan = server.Accounts.Single();
            Assert.Equal(("vk_id77", "Ivan Petrov", Md5("vk_id77")), (ivan.Login, ivan.Name, ivan.Pass));
            var photo = new Texture2D(1, 1);
            Assert.True(photo.LoadImage(ivan.Photo));
            Assert.Equal(3, photo.width);
        }

        [Fact]
        public void FacebookSignsInAndRegisters()
        {
            LaunchToTheButtons();
            Tap(Login.FbButton);
            Assert.True(Login.provs.activeSelf);
            // With no Facebook user the providers stay shown and reff stays hidden.
            Assert.False(Login.reff.activeSelf);
            SPFacebook.user = new FB_UserInfo { Id = "55", Name = "Fiona", PhotoUrl = Serve(Png(6, 4)) };
            Tap(Login.FbButton);
            Reached();
            var fiona = server.Accounts.Single();
            Assert.Equal(("fb_id55", "Fiona", Md5("fb_id55")), (fiona.Login, fiona.Name, fiona.Pass));
            var photo = new Texture2D(1, 1);
            Assert.True(photo.LoadImage(fiona.Photo));
            // The 6x4 source photo is stored as 4x4.
            Assert.Equal((4, 4), (photo.width, photo.height));
        }

        [Fact]
        public void GoogleAuthenticatesAndRegisters()
        {
            var user = NPBinding.GameServices.LocalUser;
            (user.Name, user.Identifier, user.Image) = ("Gina", "g77", new Texture2D(5, 5));
            LaunchToTheButtons();
            Tap(Login.bt_gplus);
            Reached();
            var gina = server.Accounts.Single();
            // The Google login is g_id followed by the identifier.
            Assert.Equal(("g_idg77", "Gina"), (gina.Login, gina.Name));
            var photo = new Texture2D(1, 1);
            Assert.True(photo.LoadImage(gina.Photo));
            Assert.Equal(5, photo.width);
        }

        [Fact]
        public void WithoutAServerItRetriesOnceThenOffersOffline()
        {
            PlayerPrefs.SetInt("ChangeUser", 1);
            Launch(withServer: false);
            Until(() => Login.bt_offline.activeSelf);
            Assert.Equal("Could not connect to the server", Login.text.text);
            // countToConnect 2 means the connection was tried twice before offline was offered.
            Assert.Equal(2, Login.countToConnect);
            Tap(Login.bt_offline);
            // The offline button loads main_menu at once.
            Assert.Equal("main_menu", Application.loadedLevelName);
        }

        [Fact]
        public void LogoutShowsTheProvidersAndReconnects()
        {
            Seed("m_ann", "pw");
            PlayerPrefs.SetInt("ChangeUser", 1);
            PlayerPrefs.SetString("autologin", "guest");
            Launch();
            Until(() => GameClient.isConnnected);
            int connected = 0;
            // Counts only the connections made after the logout tap.
            GameClient.Instance.OnConnectionToServer += ok => connected++;
            Tap(Login.bt_logout);
            // Logout shows the providers, hides reff, drops the login and then reconnects once.
            Assert.True(Login.provs.activeSelf);
            Assert.False(Login.reff.activeSelf || GameClient.isLogin);
            Until(() => connected == 1);
        }

        /// <summary>
        /// Either the "Rus" language pref or a ru-RU culture gives Russian texts, while "Cze" falls
        /// back to English.
        /// </summary>
        [Theory]
        [InlineData("Rus", "", "Подключение к серверу...")]
        [InlineData("", "ru-RU", "Подключение к серверу...")]
        [InlineData("Cze", "", "Connecting to the server...")]
        public void TextsFollowTheLanguage(string lang, string culture, string text)
        {
            // The UI culture is restored in finally so later tests run under the original one.
            var kept = CultureInfo.CurrentUICulture;
            if (culture != "") CultureInfo.CurrentUICulture = new CultureInfo(culture);
            try
            {
                PlayerPrefs.SetString("lang", lang);
                Launch();
                Until(() => Login.text.text == text);
            }
            finally
            {
                CultureInfo.CurrentUICulture = kept;
            }
        }
    }
}
