/*
 * Turns an Image into a drag handle. Hovering shows it, pressing marks it active and records its
 * position, and releasing clears both. Every handler does nothing while the main panel has focus.
 * ActiveChanged lets listeners such as WindowMove react to press and release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WindowConnerButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler,
    IPointerExitHandler
{
    /// <summary>
    /// Starts with an empty handler, so the event is never null even with no subscribers.
    /// </summary>
    public event System.Action<bool> ActiveChanged = (active) => { };

    Image image;

    public Vector3 anckerPosition;
    public bool isActive = false;

    void Awake()
    {
        image = GetComponent<Image>();
        image.color = new Color(0, 0, 0, 0); //disabled initially
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (GameManager.mainPanelHasFocus)
            return;
        anckerPosition = transform.position;
        isActive = true;
        ActiveChanged?.Invoke(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (GameManager.mainPanelHasFocus)
            return;
        anckerPosition = transform.position;
        isActive = false;
        image.color = new Color(0, 0, 0, 0);
        ActiveChanged?.Invoke(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (GameManager.mainPanelHasFocus)
            return;
        image.color = Color.white;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (GameManager.mainPanelHasFocus)
            return;

        // While the handle is held it stays visible after the pointer leaves, so dragging does not
        // hide it.
        if (!isActive)
        {
            image.color = new Color(1, 1, 1, 0);
        }
    }
}
