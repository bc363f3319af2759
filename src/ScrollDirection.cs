/// <summary>
/// Scroll directions: Both at 0, then Horizontal at 1 and Vertical at 2.
/// </summary>
public enum ScrollDirection : int
{
	Both, Horizontal, Vertical
}
