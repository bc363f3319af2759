/// <summary>
/// The kind of a control-room list entry or map marker: a single-drone room, a multi-drone room
/// (room type 1), a ground camera, or a gimbal (SectorRoomLeftWindow and ARDrone treat a gimbal
/// apart; the control room sets none yet).
/// </summary>
public enum ESType : int
{
	DRONE, MULTI_DRONE, CAMERA, GIMBAL
}
