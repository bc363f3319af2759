/*
 * An on/off record button that shows onObject or offObject and highlights the visible one.
 * SwitchStatus flips the state, sends 1 or 0 through ButtonManager and starts or stops recording
 * through SmartfoxManager. Remote values arrive through SetOption, which changes only the state
 * and visibility. The inherited press path sends nothing.
 */
using UnityEngine;

public class RecordButton : Button3D
{

    public GameObject onObject;
    public GameObject offObject;
    public bool isOn;

    void Awake()
    {
        Debug.Log(" awake button toggle");
        

        audioSource = GetComponent<AudioSource>();
        // Applies the isOn value set in the inspector before the first frame.
        SwitchStatusInternal();
        SetGaze(false);
    }


    public void SwitchStatus()
    {
        isOn = !isOn;
        SwitchStatusInternal();

        // The state is sent first, then the recording call is made.
        ButtonManager.instance.SendButtonClicked(buttonID, isOn ? 1 : 0);

        if(isOn)
        {
            SmartfoxManager.instance.recordBtn();
        }
        else
        {
            SmartfoxManager.instance.stopRecordBtn();
        }
    }

    void SwitchStatusInternal()
    {
        onObject.SetActive(isOn);
        offObject.SetActive(!isOn);
        if (isOn)
        {
            myMaterial = onObject.GetComponent<Renderer>().material;
        }
        else
        {
            myMaterial = offObject.GetComponent<Renderer>().material;
        }
        SetGaze(isGazed);
    }


    public override void SetOption(int option)
    {
        Debug.Log(" sound SetOption " + option);

        // Any value other than 0 counts as on. Recording itself is not started or stopped here.
        if (option == 0)
        {
            isOn = false;
        }
        else
        {
            isOn = true;
        }
        onObject.SetActive(isOn);
        offObject.SetActive(!isOn);

    }

    public override void SendButtonClick()
    {
        
    }

}
