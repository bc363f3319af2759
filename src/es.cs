/// <summary>
/// The source of a screen region (ScreenLayout.source); nothing reads a member of it, so it
/// declares none.
/// </summary>
public interface es
{
}
