/*
 * An empty component with no fields and no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceCameraTest : MonoBehaviour
{
}
