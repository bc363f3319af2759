/// <summary>
/// Sequential values 0 to 4, not bit flags, so XYZ is a case of its own.
/// </summary>
public enum PlaneMask : int
{
	None, XY, XZ, YZ, XYZ
}
