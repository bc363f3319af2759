/// <summary>
/// Two reality modes: VR at int value 0 and AR at 1.
/// </summary>
public enum RealityMode : int
{
	VR, AR
}
