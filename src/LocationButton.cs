/*
 * Holds a location button's two text fields and takes its own Image on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocationButton : MonoBehaviour
{
    public Text locationText;
    public Text cityandStateText;
    public Image buttonImage;

    void Awake()
    {
        // Replaces any Inspector-assigned image with the Image component on the same GameObject.
        buttonImage = GetComponent<Image>();
    }
}
