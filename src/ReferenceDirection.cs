/// <summary>
/// Reference directions Forward, Up and Right as int values 0 to 2.
/// </summary>
public enum ReferenceDirection : int
{
	Forward, Up, Right
}
