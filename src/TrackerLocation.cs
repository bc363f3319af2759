/// <summary>
/// Each tracker location is one bit, from bit 12 (4096) to bit 23 (8388608), so locations can be
/// combined with bitwise OR.
/// </summary>
public enum TrackerLocation : uint
{
	TrackerLeftFoot = 4096u,
	TrackerRightFoot = 8192u,
	TrackerLeftShoulder = 16384u,
	TrackerRightShoulder = 32768u,
	TrackerLeftElbow = 65536u,
	TrackerRightElbow = 131072u,
	TrackerLeftKnee = 262144u,
	TrackerRightKnee = 524288u,
	TrackerWaist = 1048576u,
	TrackerChest = 2097152u,
	TrackerCamera = 4194304u,
	TrackerKeyboard = 8388608u
}
