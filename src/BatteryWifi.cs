/*
 * Shows drone battery and link-strength readouts driven by SmartfoxManager's droneBattery and
 * rssiBattery events. They are subscribed in Start and removed in OnDestroy, so a destroyed panel
 * is not called back. Awake places the panel by GameStateManager.isPhotoSphere before any update
 * arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BatteryWifi : MonoBehaviour
{
    [SerializeField] Image battery;
    [SerializeField] private TMP_Text batteryText;
    [SerializeField] private TMP_Text wifiText;
    [SerializeField] Image wifiSignal;
    [SerializeField] Sprite[] wifiSprites;


    void Awake()
    {
        if (GameStateManager.isPhotoSphere)
            GetComponent<RectTransform>().anchoredPosition = new Vector2(-44.85f, -300f);
        else
            GetComponent<RectTransform>().anchoredPosition = new Vector2(74.1f, -103.1f);
    }

    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.droneBattery += UpdateBattery;
        SmartfoxManager.rssiBattery += UpdateWifi;
    }

    private void OnDestroy()
    {
        SmartfoxManager.droneBattery -= UpdateBattery;
        SmartfoxManager.rssiBattery -= UpdateWifi;
    }

    public void UpdateBattery(int batteryPercent, int statusCode)
    {
        // Percent is scaled to the 0..1 fill range, so 75 gives 0.75.
        battery.fillAmount = batteryPercent * 0.01f;
        batteryText.text = batteryPercent.ToString() + "%";
    }

    public void UpdateWifi(int wifiPercent, int statusCode)
    {
        wifiSignal.enabled = true;
        // Thresholds are exclusive: 81 and up uses the first sprite, 41 to 80 the second, 11 to 40
        // the third, and 10 or less hides the icon, so wifiSprites needs at least three entries.
        if (wifiPercent > 80)
            wifiSignal.sprite = wifiSprites[0];
        else if (wifiPercent > 40)
            wifiSignal.sprite = wifiSprites[1];
        else if (wifiPercent > 10)
            wifiSignal.sprite = wifiSprites[2];
        else
            wifiSignal.enabled = false;
        if (wifiText != null)
        {
            wifiText.text = wifiPercent.ToString() + "%";
        }
    }
}
