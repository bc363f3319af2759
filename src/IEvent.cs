/// <summary>
/// Marker for the notifications that EventBus carries; handlers receive them as IEvent and cast
/// to the concrete type they subscribed to.
/// </summary>
public interface IEvent
{
}
