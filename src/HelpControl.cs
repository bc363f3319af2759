/*
 * Shows and hides a help panel and keeps its state in step with the server. Awake hides both help
 * buttons in standard mode, and Start picks the help image for the game mode and subscribes to
 * onHelpActive. Every local open, close or H-key toggle sends the resulting panel state as 1 or 0
 * through OnHelpGame. Incoming onHelpActive values set the panel directly and send nothing back,
 * so the two sides cannot echo each other.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpControl : MonoBehaviour
{
    public Button helpButton;
    public Button helpButton2;
    [SerializeField]
    GameObject helpPanel;
    [SerializeField]
    Image helpImage;
    [SerializeField]
    Sprite freeFlightSprite;
    [SerializeField]
    Sprite tourismSprite;

    [SerializeField]
    Sprite gimbalTourSprite;

    private void Awake()
    {
        if (ConfigLoader.standardMode)
        {
            if (helpButton != null)
            {
                helpButton.gameObject.SetActive(false);
            }

            if (helpButton2 != null)
            {
                helpButton2.gameObject.SetActive(false);
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Mode "1" or free mode uses the free-flight image; mode "3" chooses by gimbalTour;
        // otherwise a freemode tour uses the gimbal image, and any other case keeps whatever
        // sprite helpImage already has.
        if (GameStateManager.gameMode == "1" || GameStateManager.isFreeMode)
        {
            helpImage.sprite = freeFlightSprite;
        }
        else if (GameStateManager.gameMode == "3")
        {
            if (GameManager.gimbalTour)
            {
                helpImage.sprite = gimbalTourSprite;
            }
            else
            {
                helpImage.sprite = tourismSprite;
            }
        }
        else if (GameStateManager.isFreemodeTour)
        {
            helpImage.sprite = gimbalTourSprite;
        }
        
        SmartfoxManager.onHelpActive += UpdateHelpSettings;
    }

    void OnDestroy()
    {
        SmartfoxManager.onHelpActive -= UpdateHelpSettings;
    }

    public void UpdateHelpSettings(int data)
    {
        // Only 1 opens the panel; any other value closes it.
        helpPanel.SetActive(data == 1); 
    }

    public void OnClose()
    {
        helpPanel.SetActive(false);
        SendHelpStatus();
    }

    public void OnOpen()
    {
        // Toggles instead of opening, so a second press of the open button closes the panel and
        // reports 0.
        helpPanel.SetActive(!helpPanel.activeSelf);
        SendHelpStatus();
    }

    void SendHelpStatus(){
        SmartfoxManager.instance.OnHelpGame(helpPanel.activeSelf ? 1 : 0);
    }


    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.H))
        {
            helpPanel.SetActive(!helpPanel.activeSelf);
            SendHelpStatus();
        }
    }
}
