/*
 * Swaps an Image between its normal and active sprites when a TabActive message arrives, such as
 * the one Tab broadcasts to itself and its children.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabIcon : MonoBehaviour
{
    [SerializeField] Sprite normalSprite = null;
    [SerializeField] Sprite activeSprite = null;

    Image tabImage;

    void Start()
    {
        tabImage = GetComponent<Image>();
    }

    public void TabActive(bool active)
    {
        Debug.Log("TabIcon updated");

        if (active)
            tabImage.sprite = activeSprite;
        else
            tabImage.sprite = normalSprite;
    }
}
