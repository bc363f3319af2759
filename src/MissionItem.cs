/*
 * A mission list entry that shows ID and name texts and picks its button sprite from selection and
 * highlight state. Only SetSelected changes the selection, because the UI select handlers do
 * nothing. Highlight wins over selection when both are set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MissionItem : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    public TMP_Text missionIdText;
    public TMP_Text missionNameText;
    [SerializeField] private Image buttonImage;
    [SerializeField] private Sprite normalSprite;
    [SerializeField] private Sprite selectSprite;
    [SerializeField] private Sprite highLightSprite;
    private                  bool   isHighlighted;
    private bool            isSelected;
    public void SetSelected(bool _selected)
    {
        isSelected = _selected;
        RefreshUI();
    }

    /// <summary>
    /// When highlighted, the sprite is always highLightSprite, and otherwise selection picks
    /// selectSprite or normalSprite.
    /// </summary>
    private void RefreshUI()
    {
        if (isSelected == true)
        {
            buttonImage.sprite = isHighlighted == true ? highLightSprite : selectSprite;
        }
        else
        {
            buttonImage.sprite = isHighlighted == true ? highLightSprite : normalSprite;
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
    }

    public void OnSelect(BaseEventData eventData)
    {
    }
}
