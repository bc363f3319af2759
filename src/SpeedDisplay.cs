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
        if (Portrait.imperial_units)
        {
            // With imperial_units set the value is multiplied by 1.60934, so 60 becomes 96.
            // Otherwise it is shown unchanged.
            velocity = velocity * 1.60934f;
        }
        // The cast truncates toward zero.
        speedText.text = ((int)velocity).ToString();
    }

    void OnUnitsUpdated()
    {
        if (Portrait.imperial_units)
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
