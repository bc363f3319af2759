/*
 * Shows this object's Image only if a gamepad is present when Start runs; later connections are
 * not picked up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class GamePadIcon : MonoBehaviour
{
    void Start()
    {
        GetComponent<Image>().enabled = Gamepad.current != null;
    }
}
