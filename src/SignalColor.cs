/// <summary>
/// Signal colors GREEN, YELLOW and RED as int values 0 to 2.
/// </summary>
public enum SignalColor : int
{
	GREEN,  YELLOW, RED
}
