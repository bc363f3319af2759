/*
 * Tints the first TMP_Text found on this object or its children with a highlight color on pointer
 * enter or selection, and restores the color it had at Awake on pointer exit or deselection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class UIHighLightTextColor : MonoBehaviour, IPointerEnterHandler, ISelectHandler, IPointerExitHandler, IDeselectHandler
{
    /// <summary>
    /// Components are 0–1 floats, so byte values are divided by 255.
    /// </summary>
    public Color highLightColor = new Color(255/255f, 227/255f, 128/255f, 1);
	private TMP_Text tmpText;
	private Color normalColor;

	private void Awake()
	{

		tmpText = GetComponentInChildren<TMP_Text>();
		if ( tmpText != null )
			normalColor = tmpText.color;
		else
			enabled = false;
	}

	public void OnSelect (BaseEventData eventData)
	{
		tmpText.color = highLightColor;
	}

	public void OnDeselect(BaseEventData eventData)
	{
		tmpText.color = normalColor;
	}

	public void OnPointerEnter (PointerEventData eventData) 
	{
		tmpText.color = highLightColor;
	}

	public void OnPointerExit (PointerEventData eventData)
	{
		tmpText.color = normalColor;
	}

}
