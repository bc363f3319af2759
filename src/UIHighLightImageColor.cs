/*
 * Tints the image on the first child with a highlight color on pointer enter or selection, and
 * restores its starting color on pointer exit or deselection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class UIHighLightImageColor : MonoBehaviour, IPointerEnterHandler, ISelectHandler, IPointerExitHandler, IDeselectHandler
{
    /// <summary>
    /// Color components are 0–1 floats, so the byte values are divided by 255.
    /// </summary>
    public Color highLightColor = new Color(255/255f, 227/255f, 128/255f, 1);
	private Image image;
	private Color normalColor;

    private void Awake()
    {
		// The first child must exist, because GetChild(0) throws when there are no children.
		image = transform.GetChild( 0 ).GetComponent<Image>();
		if ( image != null )
			normalColor = image.color;
		else
			enabled = false;
    }

    public void OnSelect (BaseEventData eventData)
	{
		image.color = highLightColor;
	}

	public void OnDeselect(BaseEventData eventData)
	{
		image.color = normalColor;
	}

	public void OnPointerEnter (PointerEventData eventData) 
	{
		image.color = highLightColor;
	}

	public void OnPointerExit (PointerEventData eventData)
	{
		image.color = normalColor;
	}

}
