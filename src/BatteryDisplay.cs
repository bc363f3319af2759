/*
 * Shows the drone battery level from SmartfoxManager.droneBattery as an image fill and a percent
 * label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BatteryDisplay : MonoBehaviour
{
    [SerializeField] Image battery;
    [SerializeField] TMP_Text batteryText;
    void Start()
    {
        SmartfoxManager.droneBattery += OnBatteryUpdated;
    }
    void OnDestroy()
    {
        SmartfoxManager.droneBattery -= OnBatteryUpdated;
    }
    public void OnBatteryUpdated(int bat, int power)
    {
        // bat is read as a percent: 75 gives a fill of 0.75 and the text "75%".
        battery.fillAmount = bat * 0.01f;
        batteryText.text = bat.ToString() + "%";
    }
}
