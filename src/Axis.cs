/// <summary>
/// Names the three axes X, Y and Z as int values 0, 1 and 2.
/// </summary>
public enum Axis : int
{
	X, Y, Z
}
