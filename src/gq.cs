/// <summary>
/// Implemented by ARObject (the damageable AR target); nothing calls through it, so it declares
/// no members.
/// </summary>
public interface gq
{
}
