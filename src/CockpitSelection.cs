using UnityEngine;
using UnityEngine.UI;

public class CockpitSelection : MonoBehaviour
{
    [SerializeField] Text buttonText, avtarText;
    public void OnCockpitChangeClick()
    {
        // Cycles between 0 and 1. Cockpit 0 goes with the flat layout and cockpit 1 with the 360
        // layout.
        hq.uss++;
        if (hq.uss > 1)
            hq.uss = 0;

        if (hq.uss == 0)
            hq.utb = 0;
        else
            hq.utb = 1;
        // The label is 1-based: index 0 shows "cockpit 1".
        buttonText.text = "cockpit " + (hq.uss + 1);
    }
    public void OnAvatarChangeClick()
    {
        // Cycles through 0 to 2, matching the three labels below.
        hq.ust++;
        if (hq.ust > 2)
            hq.ust = 0;
        switch(hq.ust)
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
