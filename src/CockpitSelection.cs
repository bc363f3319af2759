/*
 * Two UI buttons cycle GameManager settings: the cockpit button toggles panVideo between 0 and 1
 * and keeps simulatorFrom equal to it, and the avatar button cycles tiltVideo through 0, 1 and 2
 * and updates its label.
 */
using UnityEngine;
using UnityEngine.UI;

public class CockpitSelection : MonoBehaviour
{
    [SerializeField] Text buttonText, avtarText;
    public void OnCockpitChangeClick()
    {
        GameManager.panVideo++;
        if (GameManager.panVideo > 1)
            GameManager.panVideo = 0;

        if (GameManager.panVideo == 0)
            GameManager.simulatorFrom = 0;
        else
            GameManager.simulatorFrom = 1;
        // The label is one-based: panVideo 0 shows cockpit 1.
        buttonText.text = "cockpit " + (GameManager.panVideo + 1);
    }
    public void OnAvatarChangeClick()
    {
        GameManager.tiltVideo++;
        if (GameManager.tiltVideo > 2)
            GameManager.tiltVideo = 0;
        switch(GameManager.tiltVideo)
        {
            case 0:
                avtarText.text = "Avatar: Male 1";
                break;
            case 1:
                avtarText.text = "Avatar: Male 2";
                break;
            case 2:
                avtarText.text = "Avatar: Female 1";
                break;
            default:
                break;
        }
    }
}
