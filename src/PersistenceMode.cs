/// <summary>
/// Two persistence modes, Continuous at 0 and Transient at 1.
/// </summary>
public enum PersistenceMode : int
{
	Continuous, Transient
}
