/*
 * Shows a power-up progress fraction as an image fill and a percent label, and flashes the glow on
 * each update.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpCollect : MonoBehaviour
{
    private Image image;
    [SerializeField]
    RectTransform glow;
    
    private Text progressText;
    private void Awake()
    {
        image = GetComponent<Image>();
        progressText = GetComponentInChildren<Text>();
    }
    public void UpdateFill(float fillAmount)
    {
        // Only the upper bound is capped here.
        if (fillAmount > 1.0f)
        {
            fillAmount = 1.0f;
        }
        if (image == null)
        {
            return;
        }
        image.fillAmount = fillAmount;
        
        LeanTween.alpha(glow, 1.0f, 0.3f).setLoopClamp(1);
        // The percent is truncated, not rounded: 0.999 shows 99%.
        progressText.text = ((int)(fillAmount * 100)).ToString()+"%";
    }

}
