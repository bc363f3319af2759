using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two-state image button whose state is sent to and confirmed by ButtonManager.
/// </summary>
public class ToggleImage : MonoBehaviour, IRemoteButton
{
    [SerializeField]
    private Sprite imageOn;
    [SerializeField]
    private Sprite imageOff;

    private Image image;

    public bool isOn = true;
    public int buttonID;

    // Start is called before the first frame update
    void Start()
    {
        // buttonID must be unique per button, since registration is keyed by it.
        image = GetComponent<Image>();
        //note, the ID is set in the game object as each field is unique
        ButtonManager.instance.RegisterButton(buttonID, this);
    }

    private void OnDestroy()
    {
        ButtonManager.instance.RemoveButton(buttonID);
    }

    public void OnClicked()
    {
        isOn = !isOn;
        if (isOn)
        {
            image.sprite = imageOn;
        }
        else
        {
            image.sprite = imageOff;
        }
        // Sends 1 for on and 0 for off.
        ButtonManager.instance.SendButtonClicked(buttonID, (isOn == true) ? 1 : 0);
    }

    public void OnRemoteClick(int newState)
    {
        // Any value other than 1 counts as off.
        isOn = (newState == 1) ? true : false;

        if (isOn)
        {
            image.sprite = imageOn;
        }
        else
        {
            image.sprite = imageOff;
        }
    }

}
