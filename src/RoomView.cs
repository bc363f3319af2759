/// <summary>
/// Four room views, from CodeEntry at 0 to ControlRoom at 3.
/// </summary>
public enum RoomView : int
{
	CodeEntry, MissionRoom, Cockpit, ControlRoom
}
