/// <summary>
/// Target types DEFENCE, PORTAL and DATACENTER as int values 0 to 2.
/// </summary>
public enum TargetType : int
{
	DEFENCE, PORTAL, DATACENTER
}
