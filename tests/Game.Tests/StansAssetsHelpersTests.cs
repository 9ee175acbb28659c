/*
 * These tests drive the helper components through the test engine loop, where builders registered
 * in EngineLoop.Scenes stand in for levels. Loading "shop" runs its builder and increments builds,
 * while loading "menu" only changes the loaded level name. Each test creates components on fresh
 * GameObjects, advances the loop with EngineLoop.Frame or Frames, and taps objects with Tap. It
 * then checks the loaded level, the recorded URLs and errors, and the resulting transforms. The
 * constructor's scene registrations and kept main camera apply to every test in the class.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The Stan's Assets helper components the game keeps: the level loader, the click actions, the back button and the
    // scale modifier.
    public class StansAssetsHelpersTests : GameTest
    {
        /// <summary>
        /// Counts how many times the "shop" builder has run, which is how many times that scene was
        /// loaded.
        /// </summary>
        int builds;

        public StansAssetsHelpersTests()
        {
            EngineLoop.Scenes["menu"] = () => { };
            EngineLoop.Scenes["shop"] = () => builds++;
            MainCamera(kept: true);
        }

        [Fact]
        public void LevelLoaderLoadsRestartsAndSurvives()
        {
            var loader = new GameObject("loader").AddComponent<SALevelLoader>();
            // The test goes through the singleton's instance rather than the local, so the final
            // Assert.Same also checks that the singleton resolves to this component.
            SA_Singleton<SALevelLoader>.instance.LoadLevel("shop");
            EngineLoop.Frame();
            Assert.Equal("shop", Application.loadedLevelName);
            SA_Singleton<SALevelLoader>.instance.Restart();
            EngineLoop.Frame();
            // Two builds means two loads: one from LoadLevel("shop") and one from Restart
            // reloading the current level.
            Assert.Equal(2, builds);
            // A Unity object tests true only while it is not destroyed, so this shows the loader
            // outlived both loads.
            Assert.True(loader);
            Assert.Same(loader, SA_Singleton<SALevelLoader>.instance);
        }

        [Fact]
        public void ClickActionsLoadOpenAndSend()
        {
            // Each click action sits on an object that also carries a DefaultPreviewButton.
            var load = Button(-3).AddComponent<DefaultPreviewButton>().gameObject.AddComponent<SALoadedSceneOnClick>();
            load.levelName = "shop";
            var url = Button(0).AddComponent<DefaultPreviewButton>().gameObject.AddComponent<SAOpenUrlOnClick>();
            url.url = "http://game.example/";
            var send = Button(3).AddComponent<DefaultPreviewButton>().gameObject.AddComponent<SASendMessageOnClick>();
            // Reciver is the component's own field name.
            send.Reciver = new GameObject("receiver");
            var receiver = send.Reciver.AddComponent<Receiver>();

            send.MethodName = "Ping";
            Tap(send.gameObject);
            // No receiver defines this method, so the ping count stays at 1, and the empty Errors
            // list later shows the miss raised nothing.
            send.MethodName = "Nobody";
            Tap(send.gameObject);
            Assert.Equal(1, receiver.pings);
            Tap(url.gameObject);
            // OpenedURLs records each opened URL, so the test can check it without a browser.
            Assert.Equal(new[] { "http://game.example/" }, EngineLoop.OpenedURLs);
            Tap(load.gameObject);
            Assert.Equal("shop", Application.loadedLevelName);
            Assert.Empty(EngineLoop.Errors);
        }

        /// <summary>
        /// Ping is private, so it can only be reached by name from SASendMessageOnClick.
        /// </summary>
        class Receiver : MonoBehaviour
        {
            public int pings;
            void Ping() => pings++;
        }

        [Fact]
        public void BackButtonStaysHiddenAtHomeAndGoesBack()
        {
            // firstLevel is static and outlives each test, so it is reset here; the first back
            // button built afterwards then records its level as home.
            SA_BackButton.firstLevel = string.Empty;
            var built = new List<SA_BackButton>();
            // Both scenes build a back button, so built[i] is the button made by the i-th load: 0
            // for menu, 1 for shop and 2 for the return to menu.
            EngineLoop.Scenes["menu"] = EngineLoop.Scenes["shop"] = () => built.Add(BackButton());
            Application.LoadLevel("menu");
            Frames(2);
            var first = built[0];
            Assert.Equal("menu", SA_BackButton.firstLevel);
            // On the home level the button hides its renderer and turns off its collider, so it
            // can be neither seen nor tapped.
            Assert.False(first.GetComponent<Renderer>().enabled);
            Assert.False(first.GetComponent<Collider>().enabled);

            Application.LoadLevel("shop");
            Frames(2);
            // The first button survives the load of shop, while the duplicate built there destroys
            // itself. The surviving button shows again because shop is not home.
            Assert.True(first);
            Assert.False(built[1]);
            Assert.True(first.GetComponent<Renderer>().enabled);
            Assert.True(first.GetComponent<Collider>().enabled);

            // Going back reloads menu. The third button built there is destroyed in the same way,
            // and the kept button hides again because menu is home.
            Tap(first.gameObject);
            Assert.Equal("menu", Application.loadedLevelName);
            Assert.False(built[2]);
            Assert.False(first.GetComponent<Renderer>().enabled);
        }

        static SA_BackButton BackButton()
        {
            var go = new GameObject("back");
            go.AddComponent<Renderer>();
            go.AddComponent<BoxCollider>();
            return go.AddComponent<SA_BackButton>();
        }

        [Fact]
        public void ScaleModifierFitsTheWidthToAShareOfTheScreen()
        {
            // A unit quad is 72 px wide on the 720 px high screen of a camera of size 5; 10 % of 1280 px is 128 px.
            var grown = Scaled(1, false);
            // The quad starts at 4 units, which is 288 px and wider than the 128 px target, so it
            // is shrunk even though only shrinking is allowed.
            var shrunk = Scaled(4, true);
            // A unit quad at 72 px is already narrower than 128 px, so with scaleDownOnly it keeps
            // its scale of 1.
            var kept = Scaled(1, true);
            EngineLoop.Frame();
            Assert.Equal(128 / 72f, grown.localScale.x, 3);
            Assert.Equal(128 / 72f, grown.localScale.y, 3);
            // The shrunk quad is measured in screen pixels through its bounds rather than by its
            // scale.
            Assert.Equal(128f, PreviewScreenUtil.getObjectBounds(shrunk.gameObject).width, 2);
            Assert.Equal(1f, kept.localScale.x, 3);
        }

        static Transform Scaled(float scale, bool scaleDownOnly)
        {
            var go = new GameObject("image");
            go.transform.localScale = new Vector3(scale, scale, 1);
            // The component is added while the object is inactive, so scaleDownOnly is already set
            // when activation runs the component's start-up.
            go.SetActive(false);
            go.AddComponent<XScaleModifayer>().scaleDownOnly = scaleDownOnly;
            go.SetActive(true);
            return go.transform;
        }
    }
}
