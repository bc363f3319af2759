/// <summary>
/// Three positions, Middle, Bottom and Bottom02, as int values 0 to 2.
/// </summary>
public enum Position : int
{
	Middle, Bottom, Bottom02
}
