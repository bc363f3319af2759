/// <summary>
/// The kind of XR display the client runs on (XRManager.xrType). None is 0, so an unset field reads as None.
/// </summary>
public enum XRType : int
{
	None, NORMAL, AR, FirstPerson, OPENXR_8ARE
}
