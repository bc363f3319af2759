/// <summary>
/// Health state for one object: a destroyed flag and a health value that starts at 100.
/// </summary>
public class HealthData
{
    public bool isDestroyed;
    public int health = 100;
}
