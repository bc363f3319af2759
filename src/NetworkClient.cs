/// <summary>
/// Base of a client that publishes one piece of shared state; UpdateState sends it, and the base
/// has nothing to send.
/// </summary>
public class NetworkClient
{
    public virtual void UpdateState()
    {
    }
}
