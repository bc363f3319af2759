using System.Collections.Generic;

/// <summary>
/// The drone's progress in the current mission (GameStateManager.droneMissionState): shields,
/// rings collected, the state of the AR objects and the values restored from the server's
/// "gameState" response. A new instance is made for each mission, so a mission starts with full
/// shields and nothing collected.
/// </summary>
public class DroneMissionState
{
    // Shield strength per side, from 0 (down) to 1 (full).
    public float frontSheild = 1;
    public float backSheild = 1;
    public float leftSheild = 1;
    public float rightSheild = 1;

    // Rings (and other collectables) passed so far, in sequence order.
    public int ringsCollected;

    // Restored from the "gameState" extension response ("rc", "fs", "bs", "ls", "rs", "obsd", "ARS").
    public int roundCount;
    public float forwardSpeed;
    public float backwardSpeed;
    public float leftSpeed;
    public float rightSpeed;
    public List<int> observedIds = new List<int>();
    public Dictionary<int, int> arObjectStates = new Dictionary<int, int>();

    // AR objects already destroyed stay hidden; damaged ones keep their health.
    public List<int> destroyedARObjectIds = new List<int>();
    public Dictionary<int, int> arObjectHealths = new Dictionary<int, int>();
}
