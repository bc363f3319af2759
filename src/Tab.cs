using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One tab header; a click or a submit both ask the owning TabControl to switch to this tab's id.
/// </summary>
public class Tab : MonoBehaviour, IPointerClickHandler, ISubmitHandler
{
    /// <summary>
    /// Set by TabControl.Init, so clicks before Init would hit a null reference.
    /// </summary>
    [HideInInspector] public TabControl tabControl;

    [HideInInspector] public int id;
    [SerializeField] GameObject pageObject;

    Image tabImage;

    void Start()
    {
        tabImage = GetComponent<Image>();
    }

    //This event is raised if this tab is clicked.
    public void OnPointerClick(PointerEventData eventData)
    {
        tabControl.SwitchTo(id);
    }

    //This event is raised if this tab is submitted while selected.
    public void OnSubmit(BaseEventData eventData)
    {
        tabControl.SwitchTo(id);
    }

    //This public method is used to show/hide tab.
    //At first, this method SetActive the page GameObject(This is set from inspector) to show/hide.
    //Next, if this GameObject has an Image, change its Sprite
    //and call TabActive method on this GameObject and its children.
    public void SetActive(bool enable, Sprite tabImage)
    {
        pageObject.SetActive(enable);
        // With no Image on this object the page still toggles, but neither the sprite swap nor the
        // TabActive broadcast happens.
        if (this.tabImage != null)
        {
            this.tabImage.sprite = tabImage;
            gameObject.BroadcastMessage("TabActive", enable, SendMessageOptions.DontRequireReceiver);
        }
    }

}
