/// <summary>
/// Three sides, BACK, LEFT and RIGHT, as int values 0 to 2.
/// </summary>
public enum Side : int
{
	BACK, LEFT, RIGHT
}
