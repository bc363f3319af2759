/*
 * A two-state button that shows either onObject or offObject. The gaze highlight is applied to the
 * material of whichever object is visible. SetStatus sends 1 or 0 through ButtonManager at once
 * and changes the visuals 0.5 s later. Remote values arrive through SetOption, which switches the
 * visible object without sending anything. The inherited press path sends nothing because
 * SendButtonClick is empty here.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class ButtonToggle : Button3D
{

    public GameObject onObject;
    public GameObject offObject;
    public bool isOn;

    /// <summary>
    /// Replaces the base setup. The highlight material comes from the child that matches the
    /// initial isOn, not from this object's own renderer.
    /// </summary>
    void Awake()
    {
        if (isOn)
        {
            myMaterial = onObject.GetComponent<Renderer>().material;
        }
        else
        {
            myMaterial = offObject.GetComponent<Renderer>().material;
        }

        audioSource = GetComponent<AudioSource>();
        SetGaze(false);
    }

    public void SetStatus(bool status)
    {
        StartCoroutine(SetStatusCoroutine(status));
        // The new state is sent right away, before the delayed coroutine changes the visible
        // object.
        ButtonManager.instance.SendButtonClicked(buttonID, status ? 1 : 0);
    }

    IEnumerator SetStatusCoroutine(bool status)
    {
        yield return new WaitForSeconds(0.5f);
        isOn = status;
        onObject.SetActive(status);
        offObject.SetActive(!status);
        if (status)
        {
            myMaterial = onObject.GetComponent<Renderer>().material;
        }
        else
        {
            myMaterial = offObject.GetComponent<Renderer>().material;
        }
        // Applies the current gaze color to the newly chosen material.
        SetGaze(isGazed);

    }

    public override void SetOption(int option)
    {

        // Any value other than 0 counts as on.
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
