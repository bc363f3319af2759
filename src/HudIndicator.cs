/// <summary>
/// Nine HUD indicators: four shield sides, then Scan, Scocial, Power, Health and Ammo.
/// </summary>
public enum HudIndicator : int
{
	SheildFront, SheildBack, SheildLeft, SheildRight, Scan, Scocial, Power, Health, Ammo
}
