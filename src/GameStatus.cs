/// <summary>
/// The end status of a mission as sent in "status" (RacingController.SendMissionComplete: 1 when
/// every ring was collected, 2 when the mission was ended early).
/// </summary>
public enum GameStatus : int
{
	Completed = 1
}
