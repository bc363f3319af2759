/*
 * Keeps the TMP dropdown on this object in step with the StreamSettingManager video index; user
 * choices and bandwidth-check results both end in SetVideoIndex.
 */
using UnityEngine;
using TMPro;

public class StreamSettings : MonoBehaviour
{
    private TMP_Dropdown dropdown;
    void Start()
    {
        dropdown = GetComponent<TMP_Dropdown>();
        dropdown.onValueChanged.AddListener(OnDropArrayChanged);
        // Set after the listener is added, so a stored index that differs from the dropdown also
        // reaches SetVideoIndex through OnDropArrayChanged.
        dropdown.value = StreamSettingManager.instance.studioSettingIndex;
        ResourceCheck.BandwidthCheckEvent += OnArrayValueChanged;
    }

    void OnDestroy()
    {
        ResourceCheck.BandwidthCheckEvent -= OnArrayValueChanged;
    }

    void OnEnable()
    {

    }

    public void OnStereoChanges(bool val)
    {

    }

    void OnDropArrayChanged(int val)
    {
        StreamSettingManager.instance.SetVideoIndex(val);
    }

    void OnArrayValueChanged(int val)
    {
        dropdown.value = val;
        // Called explicitly because setting an unchanged value raises no onValueChanged; when the
        // value does differ, SetVideoIndex runs twice.
        StreamSettingManager.instance.SetVideoIndex(val);
    }
}
