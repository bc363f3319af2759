/// <summary>
/// Published on the EventBus when the mission timer of a non-observer client runs out.
/// </summary>
public class M_MissionEnded : IEvent
{
}
