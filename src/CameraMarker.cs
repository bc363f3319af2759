/*
 * Map marker for a ground camera: name, serial, and an icon that ctg turns and swaps by camera
 * type.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CameraMarker : MapMarker
{

    public TMP_Text markerName;
    public TMP_Text markerSN;
    public Transform iconTrans;
    public Button button;
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private Sprite icon360;
    [SerializeField]
    private Sprite icon2d;

    public void ctg(int degree, int type)
    {
        // Heading 0 turns the icon 90 degrees; heading 90 leaves it unturned.
        iconTrans.localRotation= Quaternion.Euler(0, 0, 90-degree);
        if (type == 0)
        {
            iconImage.sprite = icon2d;
        }
        else
        {
            iconImage.sprite = icon360;
        }
    }
}
