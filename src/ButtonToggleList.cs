/*
 * A button that cycles through several states, showing one element of objects at a time. The
 * highlight uses the visible element's material. SetStatus switches the element locally and sends
 * its index through ButtonManager. SetOption applies an index received remotely and fires
 * m_OnOption with it. The inherited press path sends nothing because SendButtonClick is empty
 * here.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonToggleList : Button3D
{

    public GameObject[] objects;
    public int firstOption;

    [Serializable]
    public class ButtonListEvent : UnityEvent<int> { }

    [SerializeField]
    private ButtonListEvent m_OnOption = new ButtonListEvent();

    int currentOption;

    void Awake()
    {
        Debug.Log(" awake button toggle");
        // firstOption must be a valid index into objects.
        myMaterial = objects[firstOption].GetComponent<Renderer>().material;
        currentOption = firstOption;

        audioSource = GetComponent<AudioSource>();
        SetGaze(false);
    }

    public void SetStatus(int value)
    {
        // Indices at or beyond the array length are ignored.
        if (value >= objects.Length)
            return;
        SetStatusInternal(value);
    }

    void SetStatusInternal(int status)
    {

        // Hides every element and resets its local position before the chosen one is shown.
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(false);
            objects[i].transform.localPosition = Vector3.zero;

        }

        objects[status].SetActive(true);
        myMaterial = objects[status].GetComponent<Renderer>().material;
        SetGaze(isGazed);
        // The value sent is the element index itself.
        ButtonManager.instance.SendButtonClicked(buttonID, status);
    }

    public void ResetStatus()
    {
        // Selects the last element. For example, with 3 objects this is index 2.
        SetStatus(objects.Length - 1);
    }


    public override void SetOption(int option)
    {

        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(false);
            objects[i].transform.localPosition = Vector3.zero;

        }

        // The listener receives the same index that was applied here.
        objects[option].SetActive(true);
        myMaterial = objects[option].GetComponent<Renderer>().material;

        if (m_OnOption != null)
        {
            m_OnOption.Invoke(option);
        }

    }

    public override void SendButtonClick()
    {
        
    }



}
