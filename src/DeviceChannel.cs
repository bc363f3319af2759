/// <summary>
/// Three device channels, DRONE, GIMBAL and CAMERA, as int values 0 to 2.
/// </summary>
public enum DeviceChannel : int
{
	DRONE,  GIMBAL, CAMERA
}
