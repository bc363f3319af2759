/*
 * Holds the race-result text fields behind a static Instance set in Awake, and starts with its own
 * object hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sfs2X.Entities.Data;
public class RaceEndResults : MonoBehaviour
{
    public static RaceEndResults Instance;
    public TMP_Text status;
    public TMP_Text time;
    public TMP_Text shieldScore;
    public TMP_Text attackScore;
    public TMP_Text positionText;

    private void Awake()
    {
        Instance = this;
        this.gameObject.SetActive(false);
    }

}
