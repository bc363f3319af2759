/*
 * Turns the host object into a record toggle. Awake adds a ToggleButton with start and stop
 * sprites, wires clicks for non-observers and subscribes to TSfsManager.OnRecardVideo. A click
 * flips the toggle and sends record_video without any state, while the server event sets the
 * toggle from an integer.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;

public class RecordVideoButton : MonoBehaviour
{
    private ToggleButton recordButton;

    void Awake()
    {
        recordButton = gameObject.AddComponent<ToggleButton>();
        recordButton.LoadSprites("start_recording_button.png", "stop_recording_button.png", "start_recording_button_gp.png", "stop_recording_button_gp.png");
        if (!GameManager.isObserver)
        {
            gameObject.GetComponent<Button>().onClick.AddListener(OnRecordVideoClicked);
        }
        TSfsManager.OnRecardVideo += OnRecordingEvent;
    }

    void OnDestroy()
    {
        TSfsManager.OnRecardVideo -= OnRecordingEvent;
    }
    public void OnRecordVideoClicked()
    {
        Debug.Log("OnRecordVideoClicked");

        recordButton.IsOn = !recordButton.IsOn;

        SmartfoxManager.instance.sfsPublicMessages.record_video();

        SoundManager.instance.PlayButtonClick();
    }

    void OnRecordingEvent(int state)
    {
        // Only 1 counts as recording; any other value shows the stopped sprite.
        bool isOn = state == 1;
        recordButton.IsOn = isOn;
    }
}
