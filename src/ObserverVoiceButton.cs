/*
 * Shows whether observer voice is on and, on click, asks SmartfoxManager to flip it. The image
 * follows the observerVoiceChange event, not the click itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObserverVoiceButton : MonoBehaviour
{
    [SerializeField]
    private Image buttonImage;

    [SerializeField]
    private Sprite onSprite;

    [SerializeField]
    private Sprite offSprite;

    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.observerVoiceChange += UpdateImage;
        UpdateImage();

        if (GameManager.isSingleObserver)
        {
            // With a single observer, the button stays visible but cannot be clicked.
            GetComponent<Button>().interactable = false;
        }
    }

    private void OnDestroy()
    {
        SmartfoxManager.observerVoiceChange -= UpdateImage;
    }

    private void UpdateImage()
    {
        buttonImage.sprite = SmartfoxManager.observerVoice ? onSprite : offSprite;
    }

    public void OnClick()
    {
        SmartfoxManager.instance.SetPilotSettings(!SmartfoxManager.observerVoice);
    }
}
