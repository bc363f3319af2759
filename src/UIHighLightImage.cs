/*
 * Swaps an image's sprite to a highlight sprite while this selectable is selected, and restores
 * the original sprite on deselect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class UIHighlightImage : MonoBehaviour, ISelectHandler, IDeselectHandler {

    [SerializeField]
    private Image sourceImage;
    [SerializeField]
    private Sprite highlightSprite;

    private Sprite normalSprite;

    // Use this for initialization
    void Start ()
    {
        // Whatever sprite the image has at Start is the one that deselection restores.
        normalSprite = sourceImage.sprite;
	}

    public void OnSelect(BaseEventData eventData)
    {
        sourceImage.sprite = highlightSprite;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        sourceImage.sprite = normalSprite;
    }
}
