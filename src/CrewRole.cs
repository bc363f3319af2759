/// <summary>
/// Eight crew roles from PILOT at 0 to NONE at 7.
/// </summary>
public enum CrewRole : int
{
	PILOT, COPILOT, OBSERVER, PUBLIC_OBSERVER, CAMERA_OBSERVER, FOLLOWER, WEB_PILOT, NONE
}
