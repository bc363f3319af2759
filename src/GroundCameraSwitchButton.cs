/*
 * A toggle button for the ground camera that exists only in free flight. A click flips a static
 * flag, updates the sprite, raises OnGroundCameraSwitch, and then asks CockpitLoader to show
 * either the ground camera player or the switched player. The sprite depends on both the flag and
 * the UI selection state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GroundCameraSwitchButton : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField] private Sprite onSprite;
    [SerializeField] private Sprite onSelectedSprite;
    [SerializeField] private Sprite offSprite;
    [SerializeField] private Sprite offSelectedSprite;
    private bool            isSelected;
    private Image           image;
    public static bool      isEnable;
    /// <summary>
    /// The empty delegate lets the event be invoked safely with no subscribers.
    /// </summary>
    public static event System.Action<bool> OnGroundCameraSwitch = delegate {  };

    private void Awake()
    {
        // Deactivating here does not stop Awake, so the Image is still fetched below.
        if (!GameStateManager.IsFreeFlight)
        {
            gameObject.SetActive(false);
        }

        image = GetComponent<Image>();
    }

    public void OnButtonClicked()
    {
        Debug.Log("Switch Ground camera");
        isEnable = !isEnable;
        RefreshUI();
        OnGroundCameraSwitch(isEnable);
        // The event fires before the player swap, so subscribers see the new state first.
        if (isEnable)
            CockpitLoader.instance.ShowGroundCameraPlayer();
        else
            CockpitLoader.instance.ShowSwitchedPlayer();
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

    /// <summary>
    /// Selection picks the selected sprite pair, and isEnable picks on or off within that pair.
    /// </summary>
    private void RefreshUI()
    {
        if (isSelected == true)
        {
            image.sprite = isEnable == true ? onSelectedSprite : offSelectedSprite;
        }
        else
        {
            image.sprite = isEnable == true ? onSprite : offSprite;
        }
    }
}
