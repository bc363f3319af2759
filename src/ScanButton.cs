/*
 * Controls a scan toggle that is interactable only while a reference point exists. Awake reads an
 * existing ToggleButtonColor, seeds its interactability from isRefPointSet, wires clicks for
 * non-observers and subscribes to four events. A click opens a confirmation popup, and only a yes
 * answer flips the toggle and sends scan. Server events set the toggle and the interactability
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScanButton : MonoBehaviour
{
    private ToggleButtonColor scanButton;

    void Awake()
    {
        scanButton = gameObject.GetComponent<ToggleButtonColor>();

        scanButton.SetInteractable(SmartfoxManager.instance.isRefPointSet);

        if (!GameManager.isObserver)
        {
            gameObject.GetComponent<Button>().onClick.AddListener(OnScanClicked);
        }


        TSfsManager.OnRefPointChange += OnReferenceUpdated;
        TSfsManager.OnScanStartStop += OnScanningEvent;
        MissionSelection.MissionIndexChanged += onObserverScanEvent;
        TSfsManager.OnRefPointSetChange += OnScanningEventState;
    }

    void OnDestroy()
    {
        TSfsManager.OnRefPointChange -= OnReferenceUpdated;
        TSfsManager.OnScanStartStop -= OnScanningEvent;
        MissionSelection.MissionIndexChanged -= onObserverScanEvent;
        TSfsManager.OnRefPointSetChange -= OnScanningEventState;
    }
   
    public void OnScanClicked()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        Debug.Log("OnScanClicked");

        // The prompt reflects the state before any change: "Stop Scan ?" when on and "Start Scan
        // ?" when off.
        PopupWindowManager.Instance.OpenINAppConfirmationPopup(scanButton.IsOn ? "Stop Scan ?" : "Start Scan ?", OnYesAction, OnNoAction);
        SoundManager.instance.PlayButtonClick();
    }

    private void OnYesAction()
    {
        scanButton.IsOn = !scanButton.IsOn;

        SmartfoxManager.instance.sfsPublicMessages.scan();
    }

    private void OnNoAction()
    {

    }

    void OnScanningEvent(bool state)
    {
        // The server scan state also drives the global multi-photo flag.
        scanButton.IsOn = state;
        GameManager.isTakeMultiplePhoto = state;
    }

    public void onObserverScanEvent(int val, int references)
    {
        if (!GameManager.isInDemoMode)
        {
            return;
        }

        // In demo mode, mission 0 needs a reference point before it can scan, while any other
        // mission enables the button.
        if (val == 0)
        {
            scanButton.SetInteractable(SmartfoxManager.instance.isRefPointSet);
        }
        else
        {
            scanButton.SetInteractable(true);
        }

    }
    void OnScanningEventState(bool state)
    {
        scanButton.SetInteractable(state);
    }

    public void OnReferenceUpdated(bool isRefPointSet, double lon, double lat)
    {
        scanButton.SetInteractable(isRefPointSet);
    }
}
