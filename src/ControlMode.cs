/// <summary>
/// Four control modes, AUTO, PILOT, MANUAL and FIXED, as int values 0 to 3.
/// </summary>
public enum ControlMode : int
{
	AUTO, PILOT, MANUAL, FIXED
}
