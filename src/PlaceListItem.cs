/*
 * Represents one row of the place list. SetLabels writes the number and name texts, and
 * SetSelected swaps the button sprite and the optional circle sprite between the normal and
 * selected states.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaceListItem : MonoBehaviour 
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
    private Image buttonImageCircle;
    [SerializeField]
    private Sprite CircleNormalSprite;
    [SerializeField]
    private Sprite CircleSelectSprite;

    public void SetLabels(string placeNoStr,string placeStr)
    {
        placeName.text = placeStr;
        placeNo.text = placeNoStr;
    }

    public void SetSelected(bool isSelect)
    {
        if(isSelect)
        { 
            buttonImage.sprite = selectSprite;
            // The circle image is optional; rows without one change only the main button sprite.
            if(buttonImageCircle != null)
                buttonImageCircle.sprite = CircleSelectSprite;
        }
        else
        {
            buttonImage.sprite = normalSprite;
            if (buttonImageCircle != null)
                buttonImageCircle.sprite = CircleNormalSprite;
        }
    }
}
