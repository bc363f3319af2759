/*
 * Holds inspector-assigned labels for the used hand and each side's grip, trigger and touchpad.
 */
using TMPro;
using UnityEngine;

public class ViveControllerTest : MonoBehaviour
{
    public TMP_Text usedHand;
    public TMP_Text leftGrip;
    public TMP_Text leftTrigger;
    public TMP_Text lefttouchPad;
    public TMP_Text rightGrip;
    public TMP_Text rightTrigger;
    public TMP_Text righttouchPad;

}
