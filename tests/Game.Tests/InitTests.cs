/*
 * Runs the start through the init scene: the version check answered by the proxied host, splash
 * and logo images read from files beside the app, the first-launch flag and the preloader panel,
 * then the hand-off to the logo scene. Tests that only need to see the logo scene load replace it
 * with an empty action. Console output is captured to check the logged steps, and written image
 * files are removed in finally blocks. Controller is looked up anew each time because scenes
 * reload during a test.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The start: the init scene (version check, splash, first launch) under the preloader, then the logo scene.
    public class InitTests : OnlineTest
    {
        static controller Controller => UnityEngine.Object.FindObjectOfType<controller>();

        /// <summary>
        /// One frame starts the scene's objects before the preloader is given its panel.
        /// </summary>
        static void LoadInit()
        {
            Application.LoadLevel("init");
            EngineLoop.Frame();
            PreloaderFindsItsPanel();
        }

        /// <summary>
        /// Log swaps Console.Out for a StringWriter only while run executes. It restores the old
        /// writer in finally even if run throws, so later output is not captured.
        /// </summary>
        static string Log(Action run)
        {
            var was = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { run(); }
            finally { Console.SetOut(was); }
            return log.ToString();
        }

        [Fact]
        public void TheStartGoesOfflineToLogoAndRegistersAGuest()
        {
            server.Start();
            string log = Log(() =>
            {
                // Runs the full start from the program entry, pointed at the test server's local
                // port.
                Host.Program.Start(new[] { "--server", "127.0.0.1", "--port", server.Port.ToString() });
                EngineLoop.Frame();
                PreloaderFindsItsPanel();
                Until(() => Application.loadedLevelName == "main_menu", 20);
            });
            // A fresh start against this server sets old_version, marks the first launch and
            // registers exactly one guest account.
            Assert.True(GameSettings.old_version && GameSettings.isFirstLaunch);
            Assert.Single(server.Accounts);
            // Each step's text only has to appear somewhere in the log; Contains does not check
            // their order.
            foreach (var step in new[] { "Scene init", "Loaded Scene Init", "Scene logo", "Conntected to server", "LoginTO: guest", "Scene main_menu" })
                Assert.Contains(step, log);
        }

        [Fact]
        public void TheVersionCheckAsksToUpdateOrGoesOn()
        {
            EngineLoop.Scenes["logo"] = () => { };
            PlayerPrefs.SetInt("isFirstLaunch", 1);
            // Answer "1" lets the start go online, but the scene must stay in init until the
            // preloader panel is hidden. One frame after Hide it loads logo.
            Proxied("1", () =>
            {
                LoadInit();
                Until(() => Controller.isOnline);
            });
            EngineLoop.Run(0.1f);
            Assert.Equal("init", Application.loadedLevelName);
            PreloaderPanel.Hide();
            EngineLoop.Frame();
            Assert.Equal("logo", Application.loadedLevelName);

            MessageDialog dialog = null;
            // Answer "7" brings up the update dialog. OK opens the store address and leaves the
            // game in init.
            Proxied("7", () =>
            {
                LoadInit();
                Until(() => (dialog = UnityEngine.Object.FindObjectOfType<MessageDialog>()) != null);
            });
            Assert.Equal(("Update", "A new version of the game is available", "Update", "Offline"), (dialog.title.text, dialog.text.text, dialog.okLabel.text, dialog.noLabel.text));
            Tap(dialog.ok);
            Assert.Equal(new[] { "market://details?id=minihockey" }, EngineLoop.OpenedURLs);
            Assert.Equal("init", Application.loadedLevelName);

            Proxied("7", () =>
            {
                LoadInit();
                Until(() => (dialog = UnityEngine.Object.FindObjectOfType<MessageDialog>()) != null);
            });
            // No goes on to logo offline, with old_version still set.
            Tap(dialog.no);
            Assert.Equal("logo", Application.loadedLevelName);
            Assert.True(GameSettings.old_version && !GameSettings.online);

            // An answer that is no version goes on offline, as no answer does.
            Proxied("<html></html>", () =>
            {
                LoadInit();
                Until(() => Application.loadedLevelName == "logo");
            });
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FirstLaunchIsMarkedOnce(bool first)
        {
            EngineLoop.Scenes["logo"] = () => { };
            // On a later launch the stored flag is already 1.
            if (!first) PlayerPrefs.SetInt("isFirstLaunch", 1);
            string log = Log(() =>
            {
                LoadInit();
                EngineLoop.Frame();
            });
            Assert.Equal(first, GameSettings.isFirstLaunch);
            // The first-launch event is logged only on the first launch, and the ValraTia object
            // is found only on later ones. Either way the stored flag ends up true.
            Assert.Equal(first, log.Contains("First launch event: FirstLaunch (Init Scene)"));
            Assert.NotEqual(first, GameObject.Find("ValraTia") != null);
            Assert.True(Prefs.GetBool("isFirstLaunch"));
        }

        static string WriteBeside(string name, byte[] image)
        {
            // The files go under fsdata/ in the folder getPatch returns, and the folder is created
            // first in case it is absent.
            string path = ixvotraLogo.getPatch() + "fsdata/" + name;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, image);
            return path;
        }

        [Fact]
        public void SplashFilesBecomeTheLogoAndLengthenTheWait()
        {
            EngineLoop.Scenes["logo"] = () => { };
            // The two splashes differ in width (4 and 6), so the asserts can tell which file went
            // where.
            string[] files = { WriteBeside("splash1.jpg", Png(4, 4)), WriteBeside("splash2.jpg", Png(6, 6)) };
            try
            {
                Proxied("1", () =>
                {
                    Application.LoadLevel("init");
                    EngineLoop.Frame();
                    Controller.isIXVOTRABuild = true;
                    Until(() => Controller.isOnline);
                });
                Assert.Equal(4, Controller.logo.sprite.texture.width);
                Assert.Equal(6, Controller.splash2.texture.width);
                Assert.True(Controller.anim.enabled);
                // At 0.02 s per frame this steps to ixvotraLogoTime - 8 plus 340 frames (6.8 s),
                // and init must still be loaded. Another 100 frames (2 s) must reach logo. For
                // example, if ixvotraLogoTime - 8 is 1 s away, the first call runs 390 frames.
                Frames((int)((Controller.ixvotraLogoTime - 8 - Time.time) / 0.02f) + 340);
                Assert.Equal("init", Application.loadedLevelName);
                Frames(100);
                Assert.Equal("logo", Application.loadedLevelName);
            }
            finally
            {
                foreach (var file in files) File.Delete(file);
            }
        }

        [Fact]
        public void LogoFilesAndTheMouseSwitchTheLogo()
        {
            string normal = WriteBeside("logo_a.png", Png(3, 3));
            string hover = null;
            try
            {
                // The box collider lets mouse presses hit the logo, and one frame lets it load its
                // files.
                ixvotraLogo Logo()
                {
                    var go = new GameObject("ixvotra");
                    go.AddComponent<BoxCollider2D>();
                    var logo = go.AddComponent<ixvotraLogo>();
                    logo.logo = go.AddComponent<SpriteRenderer>();
                    EngineLoop.Frame();
                    return logo;
                }
                var one = Logo();
                // With only logo_a.png present, the hover sprite is the same object as the normal
                // one.
                Assert.Same(one.NormalSprite, one.HoverSprite);
                Assert.Equal(3, one.logo.sprite.texture.width);
                UnityEngine.Object.Destroy(one.gameObject);
                hover = WriteBeside("logo_na.png", Png(5, 5));
                var two = Logo();
                Assert.Equal((3, 5), (two.NormalSprite.texture.width, two.HoverSprite.texture.width));
                // A press on the logo shows the hover sprite, and a press at (5, 3), away from it,
                // restores the normal one.
                EngineLoop.Press(two.transform.position);
                EngineLoop.Frame();
                Assert.Same(two.HoverSprite, two.logo.sprite);
                EngineLoop.Press(new Vector3(5, 3, 0));
                EngineLoop.Frame();
                Assert.Same(two.NormalSprite, two.logo.sprite);
            }
            finally
            {
                File.Delete(normal);
                // hover stays null if the test failed before writing the second file.
                if (hover != null) File.Delete(hover);
            }
        }

        [Fact]
        public void PreloaderPanelShowsHidesReturnsAndQuits()
        {
            EngineLoop.Scenes["logo"] = () => { };
            var panel = new GameObject("ValraTia").AddComponent<valratia>();
            (panel.button, panel.spriteExit) = (new GameObject("button").AddComponent<SpriteRenderer>(), new Sprite());
            PreloaderFindsItsPanel();
            EngineLoop.Frame();
            PreloaderPanel.Hide();
            PreloaderPanel.Show();
            Assert.True(panel.gameObject.activeSelf && PreloaderPanel.isShow());
            // Show puts the exit sprite on the panel's button.
            Assert.Same(panel.spriteExit, panel.button.sprite);
            PreloaderPanel.Hide();
            Assert.False(panel.gameObject.activeSelf || PreloaderPanel.isShow());

            GameSettings.adEnable = false;
            PreloaderPanel.isConnection = false;
            // Show(0, "logo") turns ads and the connection flag back on. Hiding then loads the
            // named scene on the next frame without asking to quit.
            PreloaderPanel.Show(0, "logo");
            Assert.True(GameSettings.adEnable && PreloaderPanel.isConnection);
            PreloaderPanel.Hide();
            EngineLoop.Frame();
            Assert.Equal("logo", Application.loadedLevelName);
            Assert.False(EngineLoop.QuitRequested);

            var cam = MainCamera();
            new GameObject("debug").AddComponent<test>();
            // Press takes screen coordinates measured from the top, flipping y with Screen.height
            // at depth 10. It presses and releases over two frames.
            void Press(float x, float y) { EngineLoop.Press(cam.ScreenToWorldPoint(new Vector3(x, Screen.height - y, 10))); EngineLoop.Frame(); EngineLoop.Release(); EngineLoop.Frame(); }
            // With the debug test component, a press at (50, 15) shows the panel and one at (160,
            // 15) asks to quit.
            Press(50, 15);
            Assert.True(PreloaderPanel.isShow());
            Press(160, 15);
            Assert.True(EngineLoop.QuitRequested);

            EngineLoop.QuitRequested = false;
            // Tapping exit_game hides the camera and shows the panel; the quit request comes only
            // when the panel is hidden.
            var exit = Button(4).AddComponent<exit_game>();
            EngineLoop.Frame();
            Tap(exit.gameObject);
            Assert.False(cam.gameObject.activeSelf);
            Assert.True(PreloaderPanel.isShow());
            PreloaderPanel.Hide();
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void LogoBackLeavesAfterThreeSecondsOrAtOnce()
        {
            var panel = new GameObject("ValraTia").AddComponent<valratia>();
            panel.button = panel.gameObject.AddComponent<SpriteRenderer>();
            PreloaderFindsItsPanel();
            var early = new GameObject("back").AddComponent<logoback>();
            // At 0.02 s per frame, 149 frames is 2.98 s and the object still exists; two more
            // frames pass 3 s and it is gone.
            Frames(149);
            Assert.True(early);
            Frames(2);
            Assert.False(early);
            // With the panel hidden, a new logoback leaves on its first frame.
            PreloaderPanel.Hide();
            var late = new GameObject("back").AddComponent<logoback>();
            EngineLoop.Frame();
            Assert.False(late);
        }

        [Fact]
        public void ConfigFlagsHideTheirObjects()
        {
            (GameSettings.ratemeEnable, GameSettings.innapEnable, GameSettings.videoAdEnable) = (false, true, false);
            // The flags are set before the objects exist, so the first frame hides each object
            // whose flag is false.
            var rateme = Make<RatemeController>();
            var inapp = Make<noInapp>();
            var video = Make<noVideoAd>();
            EngineLoop.Frame();
            Assert.False(rateme.gameObject.activeSelf || video.gameObject.activeSelf);
            Assert.True(inapp.gameObject.activeSelf);
            // noInapp checks its flag again on later frames: clearing it hides the object on the
            // next frame.
            GameSettings.innapEnable = false;
            EngineLoop.Frame();
            Assert.False(inapp.gameObject.activeSelf);
            GameSettings.ratemeEnable = true;
            // A RatemeController made while its flag is true stays active, checked here with no
            // frame run.
            Assert.True(Make<RatemeController>().gameObject.activeSelf);
        }
    }
}
