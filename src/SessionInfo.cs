/// <summary>
/// Held by GameManager as session state; no member of it is read yet.
/// </summary>
public class SessionInfo
{
}
