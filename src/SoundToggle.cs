using UnityEngine;

/// <summary>
/// 3D toggle that mirrors its state into GameManager.soundEnabled and shows either the on or the off
/// object.
/// </summary>
public class SoundToggle : Button3D
{
    public GameObject onObject;
    public GameObject offObject;
    public new bool isOn;

    #region UNITY_METHODS

    void Awake()
    {
        Debug.Log(" awake button toggle");
        audioSource = GetComponent<AudioSource>();
        UpdateLook();
        SetGaze(false);

    }

    public void Toggle()
    {
        // Flips state, refreshes the look and stores the choice as 1 or 0 under this button's id.
        isOn = !isOn;
        UpdateLook();
        ButtonManager.instance.SendButtonClicked(buttonID, (isOn ? 1 : 0) );
    }

    void UpdateLook()
    {
        // Sound state is pushed globally here, so every look refresh also changes the sound
        // setting.
        GameManager.soundEnabled = isOn;

        onObject.SetActive(isOn);
        offObject.SetActive(!isOn);
        if (isOn)
            myMaterial = onObject.GetComponent<Renderer>().material;
        else
            myMaterial = offObject.GetComponent<Renderer>().material;

        // Reapplies the gaze state so the newly selected material gets the current highlight.
        SetGaze(isGazed);
    }

    #endregion UNITY_METHODS

    #region OTHER_FUNCTIONS

    /// <summary>
    /// Any nonzero value means on; the look is refreshed, so GameManager.soundEnabled, the objects and
    /// the material follow.
    /// </summary>
    public override void SetOption(int value)
    {
        Debug.Log(" sound SetOption " + value);
        if (value == 0)
            isOn = false;
        else
            isOn = true;

        UpdateLook();
    }

    public override void SendButtonClick()
    {
    }

    #endregion OTHER_FUNCTIONS
}
