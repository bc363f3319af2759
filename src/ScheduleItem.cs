/*
 * Holds references to one schedule row's mode, date and time texts and its icon.
 */
using TMPro;
using UnityEngine;

public class ScheduleItem : MonoBehaviour
{
    public TMP_Text modeText;
    public TMP_Text dateText;
    public TMP_Text timeText;
    public UnityEngine.UI.Image iconImage;
}
