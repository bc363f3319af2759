/*
 * Declares a component whose only member, Awake, has an empty body.
 */
using UnityEngine;

public class BatterySignalPanel : MonoBehaviour
{
    void Awake() {
    }
}
