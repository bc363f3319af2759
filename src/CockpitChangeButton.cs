/*
 * Toggles cockpit mode from a UI button: except on mobile devices, each click plays a sound, flips
 * the static isOn, swaps the sprite and raises CockpitModeChange.
 */
using UnityEngine;
using UnityEngine.UI;

public class CockpitChangeButton : MonoBehaviour
{
    public static event System.Action<bool> CockpitModeChange = delegate { };
    [SerializeField] Sprite imageOn;
    [SerializeField] Sprite imageOff;
    
    static public bool isOn = true;

    bool initialized;
    Image image;

    void Start()
    {
        image = GetComponent<Image>();
        GetComponent<Button>().onClick.AddListener(OnClicked);
    }
    /// <summary>
    /// OnEnable runs before Start, so it fetches the Image itself before redrawing from the shared
    /// isOn.
    /// </summary>
    void OnEnable()
    {
        image = GetComponent<Image>();
        UpdateDisplay();
    }
    public void OnClicked()
    {
        if (GameManager.mobileDevice) return;

        SoundManager.instance.PlayButtonClick();
        isOn = !isOn;
        UpdateDisplay();
        CockpitModeChange(isOn);
    }
    void UpdateDisplay()
    {
        if (isOn)
        {
            image.sprite = imageOn;
        }
        else
        {
            image.sprite = imageOff;
        }
    }
}
