/// <summary>
/// Held by GameManager as session state (masterPilotRoom): the control room stores its map centre
/// here; no member of it is read yet.
/// </summary>
public class RoomInfo
{
    public double SnapToLongLatDegree;
    public double SnapToLatDegree;
}
