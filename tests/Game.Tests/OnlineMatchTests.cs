/*
 * Plays an online match between the game, logged in as the first account, and an Opponent that the
 * test drives over its own server connection. RandomRoom loads the game scene in blitz and has the
 * opponent find the room. Invited and FriendRoom send an invitation to the main menu and accept
 * it. Handshake must follow either, exchanging connectOK and initSession until the match starts.
 * The tests then check the toss, relay packets with their order, resends and acknowledgement,
 * mirrored pieces, and the fall-back to a bot when no opponent comes or one leaves.
 */
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Requests;
using Sfs2X.Requests.Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The online match through GameClient and streaming on the game scene: Ann is the game, Bob is played by the test.
    public class OnlineMatchTests : OnlineTest
    {
        readonly Opponent bob;

        public OnlineMatchTests()
        {
            // Every test starts logged in, with the opponent account online too.
            NewClient();
            Register();
            bob = Opponent.LogIn(server, "m_bob", "Bob");
        }

        /// <summary>
        /// Match stays null until the game scene's controller exists, which is why the helpers wait
        /// for it.
        /// </summary>
        static MainController Match => GameSettings.mscript;
        /// <summary>
        /// List.Find gives null when no piece has that id.
        /// </summary>
        static id_stream Piece(string id) => Match.gos.Find(p => p.id == id);

        // Ann searches from the game scene; Bob finds her room.
        void RandomRoom()
        {
            (GameSettings.mode, GameSettings.fmode, GameSettings.money, GameSettings.bid) = (gameModes.emodes.blitz, gameModes.emodes.blitz, 500, 100);
            // Money 500 with a bid of 100, so starting the match leaves 400.
            Application.LoadLevel("game");
            Until(() => Match != null && Match.lobb.state.text == "Connecting...");
            // The opponent searches blitz on layer 1 and must be told found, with the room name to
            // join.
            bob.fox.Send(new ExtensionRequest("find-blitz", Params("layer", 1)));
            var created = bob.Wait(SFSEvent.EXTENSION_RESPONSE, "createdRoom");
            Assert.Equal("found", ((SFSObject)created.Params["params"]).GetUtfString("state"));
            Join(created);
        }

        void Join(BaseEvent created)
        {
            bob.fox.Send(new JoinRoomRequest(((SFSObject)created.Params["params"]).GetUtfString("roomName")));
            bob.Wait(SFSEvent.ROOM_JOIN);
        }

        // Bob answers Ann's connectOK with his own and his profile, with the toss given.
        void Handshake(int toss)
        {
            // The game speaks first, so the reply and initSession only go after its connectOK is
            // seen. A toss of 1000 leaves the game as player2 and -1000 makes it player1. The
            // fields after the name give force 1 and 5 games.
            Until(() => bob.Got("Action;macro;connectOK:1:;"));
            bob.Send("Action;macro;connectOK:1:;0;");
            bob.Send("Action;initSession;" + toss + ";Bob;;1;2;3;4;5;easy;0;0;0;m_bob;1;2;3;0;");
            Until(() => Match.startgame);
        }

        // Bob invites Ann, who is on the main menu.
        MessageDialog Invited()
        {
            // The invitation carries the inviter's name, the room and the friend mode; the game
            // answers with a dialog, which the loop waits for.
            bob.fox.Send(new InviteUsersRequest(new List<object> { new SFSUser(AccountOf("m_ann").Id, "") }, 20,
                Params("name", "Bob", "roomName", "inviteBob", "gameMode", "friend")));
            MessageDialog dialog = null;
            Until(() => (dialog = Object.FindObjectOfType<MessageDialog>()) != null);
            return dialog;
        }

        void FriendRoom(MessageDialog dialog)
        {
            // Accepting replies ACCEPT; the opponent then asks for the invite room and joins it.
            Tap(dialog.ok);
            Assert.Equal(InvitationReply.ACCEPT, bob.Wait(SFSEvent.INVITATION_REPLY).Params["reply"]);
            bob.fox.Send(new ExtensionRequest("inviteGame", Params("roomName", "inviteBob")));
            Join(bob.Wait(SFSEvent.EXTENSION_RESPONSE, "createdRoom"));
        }

        [Fact]
        public void RandomMatchStartsAfterTheHandshake()
        {
            // The photo skin makes the game send its avatar to the opponent after its own
            // initSession.
            PlayerPrefs.SetString("type_skin", "photo");
            RandomRoom();
            Handshake(1000);
            Assert.Equal(GameSettings.eplayer.player2, GameSettings.player);
            Assert.False(GameSettings.isFirst);
            Assert.Equal(("Bob", "m_bob", 1, 5), (GameSettings.user2.name, GameSettings.user2.login, GameSettings.user2.force, GameSettings.user2.countgames));
            Assert.Equal(400, GameSettings.money);
            Assert.Equal("3", Match.info.text);
            Until(() => bob.Got("Action;initSession;" + Object.FindObjectOfType<streaming>().toss + ";Ann;"));
            Until(() => bob.Got("{\"CMD\":\"PhotoAvatar\",\"Data\":{\"avatar\":true"));
        }

        [Fact]
        public void RelayCarriesActionsBothWays()
        {
            // On a device that writes decimals with a comma the relay text still has points.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
            RandomRoom();
            Handshake(-1000);
            Assert.Equal(GameSettings.eplayer.player1, GameSettings.player);
            Assert.True(Match.positionBtn.isReady);
            // Waiting for the handshake packets to be acknowledged keeps them out of the next
            // packet.
            Until(() => GameClient.packetsToSend.Count == 0);

            // With acknowledgements held, the game resends the packet. The five actions travel
            // together in the order they were added, with points as decimal separators.
            bob.holdAcks = true;
            streaming.AddActionKick("p1_1", new Vector3(1, 2, 0), new Vector3(0.5f, -1, 0));
            streaming.AddActionVelocity("p1_2", new Vector3(3, 4, 0), new Vector3(1, 1, 0));
            streaming.AddActionGoal(GameSettings.eplayer.player1, 1);
            streaming.SetEndTurn(false);
            streaming.AddActionMacro("chat:2:");
            Until(() => bob.Got("Action;kick;"));
            var sent = bob.packets.Last();
            var order = new[] { "Action;kick;1;2;0.5;-1;p1_1;", "Action;velocity;3;4;1;1;p1_2;False;", "Action;goal;player1;1;", "Action;macro;setEndTurn:5:False:", "Action;macro;chat:2:;" }
                .Select(a => sent.Value.IndexOf(a)).ToList();
            Assert.DoesNotContain(-1, order);
            Assert.Equal(order.OrderBy(i => i), order);
            // A second copy under the same key shows the resend; acknowledging that key empties
            // the send list.
            Until(() => bob.packets.Count(p => p.Key == sent.Key) == 2, 4);
            bob.holdAcks = false;
            bob.Ack(sent.Key);
            Until(() => GameClient.packetsToSend.Count == 0);

            // The opponent's p1 pieces are the game's p2 pieces with coordinates negated, so the
            // second vector (1.5, -0.5) becomes the position (-1.5, 0.5).
            bob.Send("Action;kick;2;0;1.5;-0.5;p1_1;0;");
            Until(() => Piece("p2_1").transform.localPosition.x == -1.5f);
            Assert.Equal(0.5f, Piece("p2_1").transform.localPosition.y);
            Assert.Equal(-0.04f, Piece("p2_1").rig.velocity.x, 4);
            // The same kick sent again with the previous sequence number is a duplicate and is
            // applied once, even 0.3 s later.
            bob.Send("Action;kick;1;1;0;0;p1_2;100;");
            bob.Send("Action;kick;1;1;0;0;p1_2;100;", bob.number - 1);
            Until(() => Piece("p2_2").act.Count == 1);
            EngineLoop.Run(0.3f);
            Assert.Single(Piece("p2_2").act);

            // During playback of a Step sent as bytes, the piece starts at its null position (2,
            // 3) negated. It ends at the key position (1, 1) negated.
            var step = new SFSObject();
            step.PutUtfString("CMD", "Step");
            step.PutUtfString("Keys", "{\"p1_1\":[{\"time\":0.4,\"position\":{\"x\":1,\"y\":1,\"z\":0}}]}");
            step.PutUtfString("NullPositions", "{\"p1_1\":{\"x\":2,\"y\":3,\"z\":0}}");
            step.PutUtfString("Kicks", "{}");
            bob.Send(step.ToJson(), isByte: true);
            Until(() => Simulation.Simulator.Instance.isPlay);
            Assert.Equal((-2f, -3f), (Piece("p2_1").transform.localPosition.x, Piece("p2_1").transform.localPosition.y));
            Until(() => !Simulation.Simulator.Instance.isPlay);
            Assert.Equal((-1f, -1f), (Piece("p2_1").transform.localPosition.x, Piece("p2_1").transform.localPosition.y));
        }

        [Fact]
        public void NoOpponentInTimeGivesTheBot()
        {
            (GameSettings.mode, GameSettings.fmode, GameSettings.money, GameSettings.bid) = (gameModes.emodes.blitz, gameModes.emodes.blitz, 500, 100);
            Application.LoadLevel("game");
            Until(() => Match != null && Match.lobb.state.text == "Connecting...");
            // 1800 frames without an opponent bring the bot: mode ai, a Guest opponent, NoUser as
            // the error, and the bid still taken.
            Frames(1800);
            Assert.Equal(gameModes.emodes.ai, GameSettings.mode);
            Assert.True(Match.ai.enabled && Match.startgame);
            Assert.Equal("Guest", GameSettings.user2.name);
            Assert.Equal(MainController.eErrorConnect.NoUser, Match.errorConnect);
            Assert.Equal(400, GameSettings.money);

            (GameSettings.mode, GameSettings.fmode) = (gameModes.emodes.champ, gameModes.emodes.champ);
            Application.LoadLevel("game");
            Until(() => Match != null && Match.matc.gameObject.activeSelf && Match.lobb.state.text == "Connecting...");
            Frames(1800);
            Assert.Equal(gameModes.emodes.ai, GameSettings.mode);
            Assert.Equal("Guest", Match.matc.userName.text);
            Assert.Equal(MainController.eErrorConnect.NoUser, Match.errorConnect);
        }

        [Fact]
        public void OpponentLeavingGivesTheBotOrEndsAFriendMatch()
        {
            RandomRoom();
            Handshake(1000);
            // In a random match a leaving opponent is replaced by the bot, with the left marker
            // shown and Leave as the error.
            bob.fox.Send(new LeaveRoomRequest());
            Until(() => GameSettings.mode == gameModes.emodes.ai);
            Assert.True(Match.ai.enabled && Match.startgame && Match.EndLevel.userLeft.activeSelf);
            Assert.Equal("Guest", GameSettings.user2.name);
            Assert.Equal(MainController.eErrorConnect.Leave, Match.errorConnect);

            // In a friend match a leaving opponent ends the game instead, shown as a win with the
            // left marker.
            Application.LoadLevel("main_menu");
            EngineLoop.Frame();
            FriendRoom(Invited());
            Handshake(1000);
            bob.fox.Send(new LeaveRoomRequest());
            Until(() => Match.endgame);
            Assert.False(Match.startgame);
            Assert.True(Match.EndLevel.userLeft.activeSelf && Match.EndLevel.win.activeSelf);
        }

        [Fact]
        public void AnAcceptedInvitationStartsTheHandshake()
        {
            var dialog = Invited();
            Assert.Equal("Invitation", dialog.title.text);
            Assert.StartsWith("<color=red>Bob</color>", dialog.text.text);
            FriendRoom(dialog);
            Assert.Equal("game", Application.loadedLevelName);
            Assert.Equal(gameModes.emodes.friend, GameSettings.mode);
            Until(() => bob.Got("Action;macro;connectOK:1:;"));
        }

        [Fact]
        public void InvitationsRefused()
        {
            // Refusing replies REFUSE and leaves the mode at none.
            Tap(Invited().no);
            Assert.Equal(InvitationReply.REFUSE, bob.Wait(SFSEvent.INVITATION_REPLY).Params["reply"]);
            Assert.Equal(gameModes.emodes.none, GameSettings.mode);

            // An invitation that arrives while on the game scene is refused without a dialog.
            Application.LoadLevel("game");
            EngineLoop.Frame();
            bob.fox.Send(new InviteUsersRequest(new List<object> { new SFSUser(AccountOf("m_ann").Id, "") }, 20, Params("name", "Bob", "roomName", "inviteBob")));
            Assert.Equal(InvitationReply.REFUSE, bob.Wait(SFSEvent.INVITATION_REPLY).Params["reply"]);

            // An invitation sent by the game carries its name, and the opponent's refusal is shown
            // in the lobby state text.
            GameClient.SendInvite(bob.me.Id);
            var invitation = (Invitation)bob.Wait(SFSEvent.INVITATION).Params["invitation"];
            Assert.Equal("Ann", invitation.Params.GetUtfString("name"));
            bob.fox.Send(new InvitationReplyRequest(invitation, InvitationReply.REFUSE));
            Until(() => Match.lobb.state.text == "Друг отказался");
        }
    }
}
