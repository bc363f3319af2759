/// <summary>
/// Four weapon types, Lazer, Missile, Flare and EnergyBall, as values 0 to 3.
/// </summary>
public enum WeaponType : int
{
	Lazer, Missile, Flare, EnergyBall
}
