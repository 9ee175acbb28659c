/*
 * Drives invite_event with the Google Play classes the test assembly supplies. It covers sign-in,
 * invitations received and accepted, the status text on each menu, and the version check answered
 * through Proxied. Events builds the component inactive, wires its dialog and status, activates it
 * and waits for the version answer. Tests then raise invitation events and check the dialog,
 * fields on mt, the loaded scene, and the calls recorded on GooglePlayRTM.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Google Play invitations of the older version, through invite_event with the Google Play stand-ins; the version
    // check's host answers the game's own version unless a test says otherwise.
    public class InviteEventTests : OnlineTest
    {
        /// <summary>
        /// The ValraTia panel the preloader uses; joining a match must hide it.
        /// </summary>
        readonly GameObject panel;
        invite_event events;

        public InviteEventTests()
        {
            // Empty actions mean loading these scenes changes only the scene name.
            EngineLoop.Scenes["test"] = EngineLoop.Scenes["main_menu_v3"] = () => { };
            panel = new GameObject("ValraTia");
            panel.AddComponent<valratia>().button = panel.AddComponent<SpriteRenderer>();
            PreloaderFindsItsPanel();
            // The player name is what appears in the online status.
            SA_Singleton<GooglePlayManager>.instance.player.name = "Ann";
        }

        invite_event Events(string version = "3")
        {
            var go = new GameObject("invite event");
            // Kept inactive while wiring, so its start code runs only on SetActive(true), once
            // every field is set.
            go.SetActive(false);
            var invites = go.AddComponent<invite_event>();
            (invites.version, invites.market, invites.status) = (3, "market://details?id=minihockey", Make<TextMesh>());
            invites.dialog = Make<dialogue>();
            (invites.dialog.text, invites.dialog.yes_text, invites.dialog.no_text) = (Make<TextMesh>(), Make<TextMesh>(), Make<TextMesh>());
            (invites.dialog.yes, invites.dialog.no) = (Button(-2, -2), Button(2, -2));
            invites.dialog.yes.transform.parent = invites.dialog.no.transform.parent = invites.dialog.transform;
            go.SetActive(true);
            // served counts the host's answers, so a rise past the old count means this object's
            // request was answered. A null version gives no answer, so there is nothing to wait
            // for. The extra 0.1 s lets the component act on the answer.
            int answered = served;
            Proxied(version, () =>
            {
                EngineLoop.Frame();
                Until(() => version == null || served > answered);
                EngineLoop.Run(0.1f);
            });
            return events = invites;
        }

        /// <summary>
        /// Every invitation comes from "Bob" and carries the given id.
        /// </summary>
        static GP_Invite Invite(string id) => new GP_Invite { Id = id, Participant = { DisplayName = "Bob" } };

        [Fact]
        public void ConnectionMarksTheGameOnlineOrOffline()
        {
            Events();
            Assert.True(mt.offline);
            GooglePlayConnection.signedIn = true;
            SA_Singleton<GooglePlayInvitationManager>.instance.listening = false;
            // A signed-in connection clears mt.offline and starts invitation listening.
            SA_Singleton<GooglePlayConnection>.instance.connect();
            Assert.False(mt.offline);
            Assert.True(SA_Singleton<GooglePlayInvitationManager>.instance.listening);
            (events.old_version, mt.offline) = (true, true);
            // With old_version set, a connection leaves the game offline.
            SA_Singleton<GooglePlayConnection>.instance.connect();
            Assert.True(mt.offline);
        }

        [Fact]
        public void AnInvitationOpensTheDialogOncePerId()
        {
            GooglePlayConnection.signedIn = true;
            Events();
            GooglePlayInvitationManager.ActionInvitationReceived(Invite("i1"));
            Assert.True(events.dialog.gameObject.activeSelf);
            Assert.Equal("Bob приглашает вас в игру", events.dialog.text.text.Replace("\n", ""));
            events.dialog.gameObject.SetActive(false);
            // A repeated id does not reopen the dialog, and while offline a new id is ignored too.
            GooglePlayInvitationManager.ActionInvitationReceived(Invite("i1"));
            Assert.False(events.dialog.gameObject.activeSelf);
            mt.offline = true;
            GooglePlayInvitationManager.ActionInvitationReceived(Invite("i2"));
            Assert.False(events.dialog.gameObject.activeSelf);
        }

        void AssertJoined(string invitation)
        {
            // After joining, the dialog and panel are hidden, and the vsfriend setup replaces
            // every other mode flag. Step and scores return to 0 with blue to move, the test scene
            // is loaded and the accept call was sent for that id.
            Assert.False(events.dialog.gameObject.activeSelf || panel.activeSelf);
            Assert.True(mt.config_game && mt.vsfriend);
            Assert.False(mt.isClient || mt.isServer || mt.start_game || mt.select || mt.workout || mt.ai || mt.findgame);
            Assert.Equal((0, 0, 0, mt.eCurrentPlayer.blue), (mt.step, mt.score_blue, mt.score_red, mt.CurrentPlayer));
            Assert.Equal("test", Application.loadedLevelName);
            Assert.Contains("AcceptInvitation " + invitation, SA_Singleton<GooglePlayRTM>.instance.asked);
        }

        [Fact]
        public void YesJoinsTheMatchAndNoDismisses()
        {
            GooglePlayConnection.signedIn = true;
            Events();
            GooglePlayInvitationManager.ActionInvitationReceived(Invite("i1"));
            Tap(events.dialog.no);
            Assert.Contains("DismissInvitation i1", SA_Singleton<GooglePlayRTM>.instance.asked);
            Assert.False(events.dialog.gameObject.activeSelf);

            (mt.score_blue, mt.step, mt.ai) = (2, 5, true);
            GooglePlayInvitationManager.ActionInvitationReceived(Invite("i2"));
            Tap(events.dialog.yes);
            AssertJoined("i2");

            Application.LoadLevel("main_menu");
            panel.SetActive(true);
            (mt.score_red, mt.vsfriend) = (3, false);
            // An invitation accepted from outside the dialog joins the same way from main_menu
            // after one frame.
            GooglePlayInvitationManager.ActionInvitationAccepted(Invite("i3"));
            EngineLoop.Frame();
            AssertJoined("i3");
        }

        [Fact]
        public void TheStatusShowsOnTheMainMenus()
        {
            Events();
            Assert.True(events.status.gameObject.activeSelf);
            // The status reads Offline on start, "Online - Ann" on main_menu_v3 once online, and
            // is hidden on the test scene.
            Assert.Equal("Offline", events.status.text);
            mt.offline = false;
            Application.LoadLevel("main_menu_v3");
            Frames(2);
            Assert.Equal("Online - Ann", events.status.text);
            Application.LoadLevel("test");
            Frames(2);
            Assert.False(events.status.gameObject.activeSelf);
        }

        [Fact]
        public void TheVersionCheckAsksToUpdateOrGoesOffline()
        {
            GooglePlayConnection.signedIn = true;
            AndroidDialog.answer = AndroidDialogResult.YES;
            // A newer version answered with YES opens the store and leaves the game offline with
            // old_version set.
            Events("4");
            Assert.True(mt.offline && events.old_version);
            Assert.Equal(new[] { "market://details?id=minihockey" }, EngineLoop.OpenedURLs);

            Object.Destroy(events.gameObject);
            mt.offline = false;
            // With no answer while signed in, the game shows the no-connection message and goes
            // offline. A non-version answer does the same. When signed out, no message appears
            // even after a second.
            Events(null);
            AndroidMessage message = null;
            Until(() => (message = Object.FindObjectOfType<AndroidMessage>()) != null);
            Assert.Equal(("Internet", "No Internet connection", "Offline"), (message.title, message.message, message.ok));
            Assert.True(mt.offline);
            Object.Destroy(message.gameObject);
            Object.Destroy(events.gameObject);
            mt.offline = false;
            Events("<html></html>");
            Assert.True(mt.offline);
            Object.Destroy(Object.FindObjectOfType<AndroidMessage>().gameObject);
            GooglePlayConnection.signedIn = false;
            Events(null);
            EngineLoop.Run(1);
            Assert.Null(Object.FindObjectOfType<AndroidMessage>());
        }
    }
}
