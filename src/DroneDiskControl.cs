/*
 * Updates a joystick image from the controlling crew index, once on enable and again on each
 * SmartfoxManager control-change event.
 */
using UnityEngine;
using UnityEngine.UI;

public class DroneDiskControl : MonoBehaviour
{
    [SerializeField] Image joyStickControlImage, joyStickImage;
    [SerializeField] Sprite leftSprite, rightSprite;

    void Start()
    {
        SmartfoxManager.onControlPilotChange += OnControlChange;
    }

    void OnDestroy()
    {
        SmartfoxManager.onControlPilotChange -= OnControlChange;
    }

    private void OnEnable()
    {
        OnControlChange(GameManager.crewIndex);
    }

    /// <summary>
    /// Index 0 picks the left sprite and any other index the right; -1 also tints it red. The
    /// control image takes raycasts only while autopilot is selected.
    /// </summary>
    void OnControlChange(int control)
    {
        if (control == 0)
            joyStickImage.sprite = leftSprite;
        else
            joyStickImage.sprite = rightSprite;
        if (control == -1)
            joyStickImage.color = Color.red;
        else
            joyStickImage.color = Color.white;
        if (GameManager.autoPilotSelected)
            joyStickControlImage.raycastTarget = true;
        else
            joyStickControlImage.raycastTarget = false;
    }
}
