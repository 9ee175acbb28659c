// Replaces the SmartFox client: users, rooms, variables and invitations as the game sees them.
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    public interface User
    {
        int Id { get; }
        string Name { get; }
        UserVariable GetVariable(string name);
    }

    // The server stand-in sets no user variables.
    public class SFSUser : User
    {
        public SFSUser(int id, string name) { Id = id; Name = name; }
        public int Id { get; }
        public string Name { get; }
        public UserVariable GetVariable(string name) => null;
    }

    public interface Room
    {
        int Id { get; }
        string Name { get; }
    }

    public class SFSRoom : Room
    {
        public SFSRoom(int id, string name) { Id = id; Name = name; }
        public int Id { get; }
        public string Name { get; }
    }

    public class SFSRoomManager
    {
        internal readonly List<Room> joined = new List<Room>();
        public List<Room> GetJoinedRooms() => joined.ToList();
    }
}

namespace Sfs2X.Entities.Variables
{
    public interface UserVariable
    {
        int GetIntValue();
        string GetStringValue();
    }

    public interface RoomVariable
    {
        string Name { get; }
        object Value { get; }
    }
}

namespace Sfs2X.Entities.Invitation
{
    public interface Invitation
    {
        int Id { get; }
        ISFSObject Params { get; }
    }

    public class SFSInvitation : Invitation
    {
        public SFSInvitation(int id, SFSObject parameters) { Id = id; Params = parameters; }
        public int Id { get; }
        public ISFSObject Params { get; }
    }

    public enum InvitationReply { ACCEPT, REFUSE }
}

// Imported by the game, nothing used.
namespace Sfs2X.Logging
{
    public enum LogLevel { DEBUG, INFO, WARN, ERROR }
}
