using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// First-run help: the screen whose id is the stored progress value is shown, so each is shown once, in order.
/// </summary>
public class CrewHelpScreen : MonoBehaviour
{
    [SerializeField]
    private int helpId;
    [SerializeField]
    private GameObject helpScreen;
    [SerializeField]
    private Button closeButton;

    void Start()
    {
        // The default of 1 means a fresh install shows the screen with id 1.
        int pref = PlayerPrefs.GetInt("crewhelp", 1);
        if (helpId == pref)
        {
            helpScreen.SetActive(true);
        }
        closeButton.onClick.AddListener(OnCloseClicked);
    }

    private void OnCloseClicked()
    {
        helpScreen.SetActive(false);
        // Closing screen n stores n+1, so the next screen in sequence still shows and this one
        // does not.
        PlayerPrefs.SetInt("crewhelp", helpId + 1);
        PlayerPrefs.Save();
    }
}
