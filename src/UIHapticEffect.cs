/*
 * Receives pointer enter and exit events from the EventSystem; both handlers are empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIHapticEffect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }
}
