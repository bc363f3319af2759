/*
 * Shows one of two inspector-set sprites on its Image according to IsOn. The sprite changes only
 * when IsOn is set, not in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButtonImage : MonoBehaviour
{
    [SerializeField] Sprite onSprite;
    [SerializeField] Sprite offSprite;
    Image image;
    bool isOn;
    public bool IsOn
    {
        get { return isOn; }
        set { isOn = value; UpdateLook(); }
    }
    void Awake()
    {
        image = GetComponent<Image>();
    }

    void UpdateLook()
    {
        image.sprite = isOn ? onSprite : offSprite;
    }
}
