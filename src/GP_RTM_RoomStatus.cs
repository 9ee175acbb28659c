using UnityEngine;

public enum GP_RTM_RoomStatus {
	/// <summary>
	/// ROOM_VARIANT_DEFAULT is -1; the room statuses run from 0 to 3, and the game's room states from 4 to 9.
	/// </summary>
	ROOM_VARIANT_DEFAULT=-1,
	ROOM_STATUS_INVITING=0,
	ROOM_STATUS_AUTO_MATCHING=1,
	ROOM_STATUS_CONNECTING=2,
	ROOM_STATUS_ACTIVE=3,
	GP_RTM_Room_NEW=4,
	GP_RTM_Room_STARTED=5,
	GP_RTM_Room_CREATED=6,
	GP_RTM_Room_CANCELED=7,
	GP_RTM_Room_FINISHING=8,
	GP_RTM_Room_EXPIRED=9
}
