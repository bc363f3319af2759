using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Shows the current warning with a colour-coded background; null hides it.
/// </summary>
public class MessageDisplay : MonoBehaviour
{
    public Sprite green;
    public Sprite red;
    public Sprite yellow;
    public Image bg;
    public GameObject box;
    public TMP_Text boxText;

    // Start is called before the first frame update
    void Start()
    {
        WarningMessages.onWarningUpdate += OnWarningUpdated;
    }

    private void OnDestroy()
    {
        WarningMessages.onWarningUpdate -= OnWarningUpdated;
    }

    public void OnWarningUpdated(WarningMessages.Warning warning)
    {
        if(warning == null)
        {
            box.SetActive(false);
            return;
        }
        // A colour other than these three keeps the previous sprite.
        if (warning.colour == WarningMessages.Colour.GREEN)
        {
            bg.sprite = green;
        }
        else if (warning.colour == WarningMessages.Colour.YELLOW)
        {
            bg.sprite = yellow;
        }
        else if (warning.colour == WarningMessages.Colour.RED)
        {
            bg.sprite = red;
        }

        boxText.text = warning.text;
        box.SetActive(true);
    }
}
