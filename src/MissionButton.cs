/*
 * Holds a mission button's name text and takes its own Image on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionButton : MonoBehaviour
{
    public Text missionNameText;
    public Image buttonImage;

    void Awake()
    {
        // Replaces any Inspector-assigned image with the Image on this GameObject.
        buttonImage = GetComponent<Image>();
    }
}
