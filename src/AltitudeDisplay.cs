using TMPro;
using UnityEngine;

public class AltitudeDisplay : MonoBehaviour
{
    [SerializeField] TMP_Text AltitudeText;
    [SerializeField] TMP_Text AltitudeUnits;

    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.instance.onDroneAltitude += OnDroneAltitude;
        SmartfoxManager.unitChangeCompleteEvent += OnUnitsUpdated;
        OnUnitsUpdated();
    }

    void OnDestroy()
    {
        SmartfoxManager.instance.onDroneAltitude -= OnDroneAltitude;
        SmartfoxManager.unitChangeCompleteEvent -= OnUnitsUpdated;
    }

    public void OnDroneAltitude(float altitude)
    {
        if (GameManager.isMetric) {
            // With isMetric set the value is multiplied by 0.3048, so 100 becomes 30.
            // Otherwise it is shown unchanged.
            altitude = altitude * .3048f;
        }
        // The cast truncates toward zero, so 29.9 shows 29.
        AltitudeText.text = ((int)altitude).ToString();
    }

    void OnUnitsUpdated()
    {
        if (GameManager.isMetric)
        {
            // The label follows the same flag as the conversion in OnDroneAltitude.
            AltitudeUnits.text = "M";
        }
        else
        {
            AltitudeUnits.text = "FT";
        }
    }
}
