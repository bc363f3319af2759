/*
 * Shows the rssiBattery value as a three-level icon and optional percent text, subscribing in
 * Start and unsubscribing in OnDestroy.
 */
using Sfs2X.Entities.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SignalStrength : MonoBehaviour
{
    [SerializeField] TMP_Text wifiText;
    [SerializeField] Image wifiSignal;
    [SerializeField] Sprite[] wifiSprites;

    void Start()
    {
        SmartfoxManager.rssiBattery += OnWifiUpdated;
    }
    void OnDestroy()
    {
        SmartfoxManager.rssiBattery -= OnWifiUpdated;
    }
    public void OnWifiUpdated(int rssi, int power)
    {
        wifiSignal.enabled = true;
        // Thresholds: 90 shows wifiSprites[0], 50 shows [1], 20 shows [2], and 10 or less hides
        // the icon while the text still reads "10%".
        if (rssi > 80) {
            wifiSignal.sprite = wifiSprites[0];
        } else if (rssi > 40) {
            wifiSignal.sprite = wifiSprites[1];
        }
        else if (rssi > 10)
        {
            wifiSignal.sprite = wifiSprites[2];
        } else {
            wifiSignal.enabled = false;
            }        
        if (wifiText != null)
        {
            wifiText.text = rssi.ToString() + "%";
        }
    }
}
