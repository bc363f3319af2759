using UnityEngine;
using TMPro;

public class SpeedDisplay : MonoBehaviour
{
    [SerializeField] TMP_Text speedText;
    [SerializeField] TMP_Text speedUnits;

    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.onDroneCommandLocal += OnDroneSpeed;
        SmartfoxManager.unitChangeCompleteEvent += OnUnitsUpdated;
        OnUnitsUpdated();
    }
    void OnDestroy()
    {
        SmartfoxManager.onDroneCommandLocal -= OnDroneSpeed;
        SmartfoxManager.unitChangeCompleteEvent -= OnUnitsUpdated;
    }

    public void OnDroneSpeed(float velocity, int direction)
    {
        if (GameManager.isMetric)
        {
            // With isMetric set the value is multiplied by 1.60934, so 60 becomes 96.
            // Otherwise it is shown unchanged.
            velocity = velocity * 1.60934f;
        }
        // The cast truncates toward zero.
        speedText.text = ((int)velocity).ToString();
    }

    void OnUnitsUpdated()
    {
        if (GameManager.isMetric)
        {
            // The label follows the same flag as the conversion in OnDroneSpeed.
            speedUnits.text = "KPH";
        }
        else
        {
            speedUnits.text = "MPH";
        }
    }
}
