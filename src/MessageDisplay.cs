/*
 * Shows or hides a single warning banner. It subscribes to WarningMessages.UpdateMessageUI in
 * Start and unsubscribes on destroy. Each notification either hides the box when the warning is
 * null, or sets the background sprite from the signal color and shows the text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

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
        WarningMessages.UpdateMessageUI += OnWarningUpdated;
    }

    private void OnDestroy()
    {
        WarningMessages.UpdateMessageUI -= OnWarningUpdated;
    }

    public void OnWarningUpdated(WarningMessage warning)
    {
        if(warning == null)
        {
            box.SetActive(false);
            return;
        }
        // A message type other than the three listed keeps whatever background sprite was shown
        // before.
        if (warning.MessageType == SignalColor.GREEN)
        {
            bg.sprite = green;
        }
        else if (warning.MessageType == SignalColor.YELLOW)
        {
            bg.sprite = yellow;
        }
        else if (warning.MessageType == SignalColor.RED)
        {
            bg.sprite = red;
        }

        boxText.text = warning.Text;
        box.SetActive(true);
    }
}
