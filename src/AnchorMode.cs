/// <summary>
/// Lists three anchor modes, Fixed, Floating and Dynamic, as int values 0 to 2.
/// </summary>
public enum AnchorMode : int
{
	Fixed, Floating, Dynamic
}
