/*
 * Shows link strength on a SpriteRenderer from SmartfoxManager.rssiBattery, subscribed in Start
 * and removed in OnDestroy. Values above 80, above 40 and above 10 pick the first three
 * wifiSprites; 10 or less hides the sprite. The optional text shows the raw percentage.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WifiDisplay : MonoBehaviour
{
    [SerializeField] private TMP_Text wifiText;
    public Sprite[] wifiSprites;
    SpriteRenderer wifiSprite;

    void Awake()
    {
        wifiSprite = GetComponent<SpriteRenderer>();
    }

    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.rssiBattery += UpdateSignal;
    }

    private void OnDestroy()
    {
        SmartfoxManager.rssiBattery -= UpdateSignal;
    }

    public void UpdateSignal(int wifi, int statusCode)
    {
        wifiSprite.enabled = true;
        if (wifi > 80)
            wifiSprite.sprite = wifiSprites[0];
        else if (wifi > 40)
            wifiSprite.sprite = wifiSprites[1];
        else if (wifi > 10)
            wifiSprite.sprite = wifiSprites[2];
        else
            wifiSprite.enabled = false;
        if (wifiText != null)
        {
            wifiText.text = wifi.ToString() + "%";
        }
    }
}
