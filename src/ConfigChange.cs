using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;

public class ConfigChange : MonoBehaviour
{
    public Button toggleButton; // Assign the button in the Inspector
    public Sprite basicOn, basicOff;

    private bool toggle = true;

    private void Awake()
    {
        // The button starts in the opposite state to ConfigLoader.uiBasic, so basicOn shows when
        // basic UI is off.
        toggle = !ConfigLoader.uiBasic;
        toggleButton.onClick.AddListener(ToggleBool);
        toggleButton.GetComponent<Image>().sprite = toggle ? basicOn : basicOff;
        // In the basic tier (config 0) the toggle is hidden, but its listener and sprite are already set.
        if (ConfigLoader.currentConfig == 0)
        {
            gameObject.SetActive(false);
        }
    }

    public void ToggleBool()
    {
        // Only flips the local flag and sprite; ConfigLoader.uiBasic is not changed here.
        toggle = !toggle;
        toggleButton.GetComponent<Image>().sprite = toggle ? basicOn : basicOff;
    }
    private void CamPosiChange(bool val)
    {
    }
    private void HeightChange(bool val)
    {
    }
    private void HandCntrlChange(bool val)
    {
    }

}
