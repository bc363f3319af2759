/// <summary>
/// The kind of user the take-off button serves (SmartfoxManager.userType): only PILOT_PREVIEW sends
/// take-off and landing commands, and CAMERA_OBSERVER gets the button disabled. CrewRole has no
/// PILOT_PREVIEW, so this is its own type. CAMERA_OBSERVER is 0, so an unset field sends nothing.
/// </summary>
public enum UserType : int
{
	CAMERA_OBSERVER, PILOT_PREVIEW
}
