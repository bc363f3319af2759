/*
 * Forwards UI zoom values to the static zoom event; its empty default handler means no subscriber
 * is needed.
 */
using System;
using UnityEngine;

public class StereoZoomControl : MonoBehaviour
{

    public static event Action<float> OnZoomValueChanged = delegate { };

    public void OnZoomChanged (float value) //GETTING CALLED FROM SCENE UI
    {
        OnZoomValueChanged(value);
    }
}
