/*
 * Toggles the map panel between 444×250 and double that size, 888×500, and swaps the button sprite
 * to match. It also registers its GameObject as PerformenceTest.map at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class CockpitMap : MonoBehaviour
{
    bool isMaximized = false;
    [SerializeField]
    Image buttonImage;
    [SerializeField]
    Sprite imageOn, imageOff;
    RectTransform cockpitmapRect;
    // Start is called before the first frame update
    void Start()
    {
        cockpitmapRect = GetComponent<RectTransform>();
        PerformenceTest.map = gameObject;
    }

    public void OnMapMaximize()
    {
        // Each call flips the state, so the first call maximizes. The RectTransform is cached in
        // Start.
        isMaximized = !isMaximized;
        if (isMaximized)
        {
            buttonImage.sprite = imageOff;
            cockpitmapRect.sizeDelta = new Vector2(444f, 250f) * 2;
        }
        else
        {
            buttonImage.sprite = imageOn;
            cockpitmapRect.sizeDelta = new Vector2(444f, 250f);
        }
    }

}
