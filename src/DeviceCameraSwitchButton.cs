/*
 * A toggle button that flips a static on/off flag, picks one of four sprites from that flag and
 * its UI selection state, and announces the new state through the static OnSwitch event.
 * DeviceBackCamera listens to that event to swap between the device camera and the drone video.
 * Observers never see the button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DeviceCameraSwitchButton : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField] private Sprite onSprite;
    [SerializeField] private Sprite offSprite;
    [SerializeField] private Sprite onSelectedSprite;
    [SerializeField] private Sprite offSelectedSprite;
    private                  Image  image;
    public static bool      isEnable;
    private bool            isSelected;
    /// <summary>
    /// Because the event starts with an empty delegate, invoking it with no subscribers does not
    /// throw.
    /// </summary>
    public static event System.Action<bool> OnSwitch = delegate {  };

    private void Awake()
    {
        // The Image is fetched before any deactivation, so the reference is set in every case.
        image = GetComponent<Image>();
        if (GameManager.isObserver == true)
        {
            gameObject.SetActive(false); // disable this for observer view
        }
    }

    public void OnButtonClicked()
    {
        Debug.Log("Switch camera");
        // isEnable is static, so its state carries over to any other instance and to later scenes.
        isEnable = !isEnable;
        RefreshUI();
        OnSwitch(isEnable);
    }

    public void OnSelect(BaseEventData eventData)
    {
        isSelected = true;
        RefreshUI();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
        RefreshUI();
    }

    private void RefreshUI()
    {
        if (isSelected == true)
        {
            image.sprite = isEnable == true ? onSelectedSprite : offSelectedSprite;
        }
        else
        {
            image.sprite = isEnable         == true ? onSprite : offSprite;
        }
    }
}
