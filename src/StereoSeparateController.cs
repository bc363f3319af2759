/*
 * Relays slider values to the static separation event; the empty default handler lets it fire
 * without subscribers.
 */
using System;
using UnityEngine;

public class StereoSeparateController : MonoBehaviour
{

    public static event Action<float> OnSeparationValueChanged = delegate { };

    public void OnSliderValueChanged(float val) //GETTING CALLED FROM SCENE UI
    {
        OnSeparationValueChanged(val);
    }
}
