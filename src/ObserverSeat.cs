/*
 * Seat-view controls: disables the mic button for public observers and handles quitting and the
 * help panel, whose open state isHelpOpen tracks.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObserverSeat : MonoBehaviour
{
    [SerializeField] private GameObject leftCanvas;

    [SerializeField] private UIMic uiMic;

    [SerializeField] private GameObject help;
    private bool isHelpOpen;

    // Start is called before the first frame update
    void Start()
    {
        if (GameManager.playerType == CrewRole.PUBLIC_OBSERVER)
        {
            uiMic.GetComponent<Button>().interactable = false;
        }
    }

    public void OnExitClicked()
    {
        Application.Quit();
    }

    public void OnHelpClicked()
    {
        // Toggles the panel; the close button also resets the flag, so the next toggle opens it.
        isHelpOpen = !isHelpOpen;
        help.SetActive(isHelpOpen);
    }

    public void OnHelpCloseClicked()
    {
        help.SetActive(false);
        isHelpOpen = false;
    }
}
