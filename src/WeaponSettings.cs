using UnityEngine;
using TMPro;

/// <summary>
/// A plain data holder for per-weapon tuning; rates, times and capacities are read elsewhere with
/// no units enforced here.
/// </summary>
public class WeaponSettings
{
    public WeaponType weaponType;
    public int ammoCapacity;
    public int energyCapacity;
    public int ammoRecoveryRate;
    public int energyRecoveryRate;
    public int ammoRecoveryWaitTime;
    public int energyRecoveryWaitTime;
    public int fireRate;
    public int damage;
    public int bulletVelocity;
    public int energyUsedPerFire;
    public int ammoUsedPerFire;
    public float reloadTime;
    public int heat;
    public float heatCoolingTime;

    /// <summary>
    /// One level of the server's weapon settings (REST "WeaponSettings", first level of each
    /// weapon), as ClientARObjectManager reads it: ids, launch force, lifetime in seconds, damage,
    /// salvo size and loading time, gravity flag (1 = on), mass and drag of the shot.
    /// </summary>
    public int settingsID;
    public int weaponID;
    public int levelID;
    public int launchForce;
    public int lifeTimeSeconds;
    public int maxDamagePoints;
    public int initialHealthLevelPoints;
    public int maxDamageDistance;
    public int noOfshotsPerSalvo;
    public int salvoLoadingTime;
    public int levelName;
    public int gravityOnOFF;
    public float objectMass;
    public float dragForce;

}
