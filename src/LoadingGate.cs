/// <summary>
/// Implemented by Weapon; nothing calls through it, so it declares no members.
/// </summary>
public interface LoadingGate
{
}
