/// <summary>
/// Two modes, Continue and Stop, as int values 0 and 1.
/// </summary>
public enum ContinueMode : int
{
    Continue, Stop
}
