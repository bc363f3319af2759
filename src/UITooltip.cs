/*
 * Shows the first child while the pointer is over the parent object and hides it otherwise, by
 * adding pointer-enter and pointer-exit entries to the parent's EventTrigger.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UITooltip : MonoBehaviour
{
    public GameObject tooltipObject;
    // Start is called before the first frame update
    void Start()
    {
        // Reuses an existing EventTrigger on the parent so its entries are kept; otherwise one is
        // added.
        EventTrigger trigger = transform.parent.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = transform.parent.gameObject.AddComponent<EventTrigger>();
        }
        trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerEnter, OnHover));
        trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerExit, OnHoverExit));

        // Overrides any inspector assignment with child 0, so the object needs at least one child.
        tooltipObject = transform.GetChild(0).gameObject;
        tooltipObject.SetActive(false);
    }

    public void OnHover()
    {
        tooltipObject.SetActive(true);
    }

    public void OnHoverExit()
    {
        tooltipObject.SetActive(false);
    }
}
