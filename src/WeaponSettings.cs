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

}
