/// <summary>
/// Event codes for takeoff, racing, boundaries, video recording, photo capture, scanning, reference
/// points, auto-fly and mission loading, numbered from 0 in the order declared.
/// </summary>
public enum DroneEvent : int
{
	Takeoff, TakeoffError, StartRacing, CheckShields, BoundaryWarning, BoundaryCrossed, RingHit, RaceCompleted, RaceFailed, ReturningToBase, TimeExpired, MoveintoBox, PASSING, RecardingVideoStared,
	RecardingVideoStopped, RecardingVideoStartError, RecardingVideoStopError, ScanStarted, ScanStopped, CaputurePhoto, CaputurePhotoMulti, CaputurePhotoMultiStop, CapturePhotoError,
	ReferencePointSet, ReferencePointRemoved, AutoFlyStart, AutoFlyStop, AutoFlyDestReached, NoMediaCard, MissionLoading, MissionLoaded, MissionLoadError
}
