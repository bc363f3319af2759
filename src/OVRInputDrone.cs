/*
 * Holds drone stick and attitude state, caches the InputCotrol component in Start, and cycles a
 * control-mode number shown in a text field when a button is clicked.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class OVRInputDrone : MonoBehaviour
{

    private InputCotrol _inputCotrol;
    private bool armMotors = false;
    private Vector2 leftStickInput = Vector2.zero;
    private Vector2 rightStickInput = Vector2.zero;
    private Vector2 lastStickInput = Vector2.zero;
    private bool upDownlocked = false;
    private bool hasTorqueRoll = false;
    private float refRoll = 0;
    Quaternion initialRotation;
    private float startAltitude;
    private int controlMode = 1;
    private Vector3 targetPosition = Vector3.zero;
    private Quaternion targetRotation = Quaternion.identity;
    private Quaternion smoothRotation = Quaternion.identity;

    [SerializeField]
    private Text controlModeText;

    private float yawInput;
    private float pitchInput;
    private int smoothing = 20;

    void Start()
    {
        _inputCotrol = GetComponent<InputCotrol>();
    }

    /// <summary>
    /// Steps the mode 1 → 2 → 1, since reaching 3 wraps back to 1, and shows e.g. "Control 2".
    /// </summary>
    public void OnControlChangeClick()
    {
        controlMode++;
        if (controlMode >= 3) {
            controlMode = 1;
        }
        controlModeText.text = "Control " + controlMode;
    }

}
