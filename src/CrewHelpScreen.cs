using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// First-run help: each screen with an id at or below the stored progress value is shown once.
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
        // The default of 1 means a fresh install shows the screen with id 1 and any lower ids.
        int pref = PlayerPrefs.GetInt("crewhelp", 1);
        if (helpId <= pref)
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
