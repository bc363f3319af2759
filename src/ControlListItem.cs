/*
 * One row of the control list, holding its name, serial and id texts, four status images, and the
 * device type, serial and room id set by whoever creates it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ControlListItem : MonoBehaviour
{
    [SerializeField]
    private Image[] bg;

    public TMP_Text snText;
    public TMP_Text id;
    public TMP_Text itemName;
    public Image status1;
    public Image status2;

    public Image status3;
    public Image status4;

    public int sn;

    public ESType type;
    public int roomId;
    private Color selectedColor = Color.gray;
    private Color normalColor = Color.white;
    /// <summary>
    /// Tints all bg images gray when selected, white otherwise.
    /// </summary>
    public void cth(bool selected)
    {
        if (selected)
        {
            foreach (Image img in bg)
            {
                img.color = selectedColor;
            }
        }
        else
        {
            foreach (Image img in bg)
            {
                img.color = normalColor;
            }
        }
    }
}
