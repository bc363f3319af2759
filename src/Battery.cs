/*
 * Shows the drone battery reported by the server by lighting one fill segment per full 20 percent
 * and printing the percentage, so 73 lights 73/20 = 3 segments.
 */
using UnityEngine;
using TMPro;

public class Battery : MonoBehaviour
{
    public GameObject[] fill;

    public int batteryLevel;

    public TMP_Text batteryText;

    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.droneBattery += SetBatteryLevel;
    }

    private void OnDestroy()
    {
        SmartfoxManager.droneBattery -= SetBatteryLevel;
    }

    public void SetBatteryLevel(int batteryPercent, int socketId)
    {
        batteryLevel = batteryPercent;

        // Clears every segment first so that a lower reading turns off segments a higher one had
        // lit.
        for(int i = 0; i< fill.Length; i++)
        {
            fill[i].SetActive(false);
        }

        for(int i = 0; i < (batteryPercent/20); i++)
        {
            fill[i].SetActive(true);
        }

        batteryText.text = batteryPercent.ToString() + "%";
    }
}
