// Replaces the SmartFox client: each request is one message to the server, its "r" naming what it asks.
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;

namespace Sfs2X.Requests
{
    public interface IRequest
    {
        SFSObject Message { get; }
    }

    public abstract class BaseRequest : IRequest
    {
        public SFSObject Message { get; } = new SFSObject();
        protected BaseRequest(string name) { Message.PutUtfString("r", name); }
    }

    public class ExtensionRequest : BaseRequest
    {
        public ExtensionRequest(string extCmd, SFSObject parameters, Room room = null) : base("ext")
        {
            Message.PutUtfString("cmd", extCmd);
            Message.PutSFSObject("params", parameters ?? new SFSObject());
            if (room != null) Message.PutInt("room", room.Id);
        }
    }

    public class LoginRequest : BaseRequest
    {
        public LoginRequest(string userName, string password, string zoneName, SFSObject parameters) : base("login")
        {
            Message.PutUtfString("userName", userName);
            Message.PutUtfString("password", password);
            Message.PutUtfString("zone", zoneName);
            Message.PutSFSObject("params", parameters ?? new SFSObject());
        }
    }

    public class LogoutRequest : BaseRequest
    {
        public LogoutRequest() : base("logout") { }
    }

    public class JoinRoomRequest : BaseRequest
    {
        /// <summary>
        /// Takes only a room name; the real JoinRoomRequest also accepts a room id or Room object,
        /// a password and a room to leave.
        /// </summary>
        public JoinRoomRequest(string roomName) : base("join") { Message.PutUtfString("roomName", roomName); }
    }

    // Without a room: the room joined last.
    public class LeaveRoomRequest : BaseRequest
    {
        public LeaveRoomRequest(Room room = null) : base("leave")
        {
            if (room != null) Message.PutInt("room", room.Id);
        }
    }
}

namespace Sfs2X.Requests.Game
{
    public class InviteUsersRequest : Sfs2X.Requests.BaseRequest
    {
        public InviteUsersRequest(List<object> invitedUsers, int secondsForAnswer, SFSObject parameters) : base("invite")
        {
            var ids = new SFSArray();
            foreach (var user in invitedUsers.OfType<User>()) ids.AddInt(user.Id);
            Message.PutSFSArray("users", ids);
            Message.PutInt("seconds", secondsForAnswer);
            Message.PutSFSObject("params", parameters ?? new SFSObject());
        }
    }

    public class InvitationReplyRequest : Sfs2X.Requests.BaseRequest
    {
        public InvitationReplyRequest(Invitation invitation, InvitationReply reply) : base("inviteReply")
        {
            Message.PutInt("invitation", invitation.Id);
            Message.PutInt("reply", (int)reply);
        }
    }
}

// Imported by the game, nothing used.
namespace Sfs2X.Requests.Buddylist
{
    public class BuddyRequestPlaceholder { }
}
