/*
 * Holds compass and gyroscope arrow transforms, calibration flags, a timer, a quarter-turn X-axis
 * offset and a TextMeshPro label.
 */
using UnityEngine;
using TMPro;

public class CompassTest : MonoBehaviour
{
    public Transform compassArrow;
    public Transform gyroArrow;

    private bool compassCalibrated = false;
    private float calibrationTimer = 0.0f;
    private bool gyroCalibrated = false;

    private Quaternion anchorOffset = Quaternion.Euler(90f, 0f, 0f);

    public TMP_Text debugText;
}
