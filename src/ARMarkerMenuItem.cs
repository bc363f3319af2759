/*
 * A menu entry for a marker whose sprite shows either UI focus or menu selection, with focus
 * taking precedence.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ARMarkerMenuItem : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField]
    private Text placeName;
    [SerializeField]
    private Text placeNo;
    
    [SerializeField]
    private Image buttonImage;
    [SerializeField]
    private Sprite normalSprite;
    [SerializeField]
    private Sprite selectSprite;
    [SerializeField]
    private Sprite highLightSprite;

    private bool isSelectInMenu;
    private bool isHiglight;

    public void SetMarkerInfo(string no, string name){
        placeName.text = name;
        placeNo.text = no;
    }

    public void SetSelect(bool isSelect)
    {
        isSelectInMenu = isSelect;
        UpdateSprite();
    }
    private void UpdateSprite()
    {
        // While the item is focused the highlight sprite stays. A SetSelect during that time is
        // only stored, and it is drawn when focus leaves.
        if(isHiglight) return;
        if(isSelectInMenu){
            buttonImage.sprite = selectSprite;
        }else{
            buttonImage.sprite = normalSprite;
        }
    }
    public void OnDeselect(BaseEventData eventData)
    {
        isHiglight = false;
        UpdateSprite();
    }

    public void OnSelect(BaseEventData eventData)
    {
        isHiglight = true;
        // Sets the highlight sprite directly, because UpdateSprite returns early while isHiglight
        // is true.
        buttonImage.sprite = highLightSprite;
    }
}
