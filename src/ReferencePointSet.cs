/*
 * Drives the reference point toggle and its radius label. Awake adds a ToggleButton, seeds it from
 * SmartfoxManager.instance.isRefPointSet, finds the optional radius text, and subscribes to
 * mission, reference and radius events. Clicks by non-observers either set the point at the
 * current coordinates or remove it. In demo mode, server updates mirror the toggle, and mission
 * changes show the button only for mode 0.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ReferencePointSet : MonoBehaviour
{

    private ToggleButton referenceButton;
    private TMP_Text radiusText;

    void Awake()
    {
        GameObject btn = gameObject;

        referenceButton = btn.AddComponent<ToggleButton>();
        referenceButton.LoadSprites("reference_set_button.png", "reference_set__done_button.png", "reference_set_button_gp.png", "reference_set__done_button_gp.png");
        if (!GameManager.isObserver)
        {
            btn.GetComponent<Button>().onClick.AddListener(OnReferenceSetClicked);
        }

        // Starting from the manager's flag keeps the button correct when it is created after the
        // point was already set.
        referenceButton.IsOn = SmartfoxManager.instance.isRefPointSet;

        Debug.Log("basic mode " + GameManager.isEnterpriseBasicMode.ToString());

        GameObject radiustxt = transform.Find("RadiusfText")?.gameObject;
        if (radiustxt != null)
        {
            radiusText = radiustxt.GetComponent<TMP_Text>();
        }

        MissionSelection.MissionIndexChanged += OnSessionModeUpdated;
        TSfsManager.OnRefPointChange += OnReferenceUpdated;
        TSfsManager.OnRadiusData += OnRadiusUpdated;
    }
    void OnDestroy()
    {
        MissionSelection.MissionIndexChanged -= OnSessionModeUpdated;
        TSfsManager.OnRefPointChange -= OnReferenceUpdated;
        TSfsManager.OnRadiusData -= OnRadiusUpdated;
    }

    public void OnReferenceSetClicked()
    {
        if (GameManager.isObserver)
        {
            return;
        }

        Debug.Log("OnReferenceSetClicked");

        referenceButton.IsOn = !referenceButton.IsOn;

        // The toggle is flipped before this check, so IsOn is the new state: on sends longitude
        // then latitude, and off removes the point.
        if (referenceButton.IsOn)
        {
            SmartfoxManager.instance.sfsPublicMessages.refPoint(SmartfoxManager.instance.current_longitude, SmartfoxManager.instance.current_latitude);
        }
        else
        {
            SmartfoxManager.instance.sfsPublicMessages.refPointRemoved();
        }

        SoundManager.instance.PlayButtonClick();
    }

    public void OnReferenceUpdated(bool isRefPointSet, double lon, double lat)
    {
        // Outside demo mode, server reference changes leave the toggle untouched.
        if (GameManager.isInDemoMode)
        {
            referenceButton.IsOn = isRefPointSet;
        }
    }

    public void OnSessionModeUpdated(int mode, int option)
    {
        if (GameManager.isInDemoMode)
        {
            if (mode == 0)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void OnRadiusUpdated(int val)
    {
        // The value is shown unchanged with only a unit suffix; for example, 50 becomes 50m or
        // 50ft.
        if (GameManager.isMetric)
        {
            radiusText.text = val.ToString() + "m";
        }
        else
        {
            radiusText.text = val.ToString() + "ft";
        }
    }
}
