/*
 * Holds one past-session list entry's date and title labels and the URL of its video.
 */
using UnityEngine;
using TMPro;

public class PastSessionItem : MonoBehaviour
{
    public TMP_Text dateText;
    public TMP_Text descriptionText;
    public string url;
}
