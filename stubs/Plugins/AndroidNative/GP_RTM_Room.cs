// A plain stand-in for Stan's Assets' real-time room: the game passes its room state in one.
public class GP_RTM_Room
{
	public GP_RTM_RoomStatus status;
}
