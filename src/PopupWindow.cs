/*
 * Runs a yes/no confirmation popup. Init sets the message and button labels, stores both callbacks
 * and adds the click listeners, and each button then runs its stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class PopupWindow : MonoBehaviour
{
    [SerializeField] TMP_Text message;
    [SerializeField] Button yes;
    [SerializeField] TMP_Text yesText;
    [SerializeField] Button no;
    [SerializeField] TMP_Text noText;
    [SerializeField] GameObject progressBar;

    System.Action yesCallback;
    System.Action noCallback;

    public void Init(string message, System.Action yesCallback, System.Action noCallback)
    {
        this.message.text = message;
        this.yesCallback = yesCallback;
        this.noCallback = noCallback;

        yes.onClick.AddListener(OnYesClicked);
        no.onClick.AddListener(OnNoClicked);

        yesText.text = "Yes";
        noText.text = "No";
    }

    void OnYesClicked()
    {
        // A null callback makes its button do nothing.
        if(yesCallback != null)
        {
            yesCallback();
        }
    }

    void OnNoClicked()
    {
        if(noCallback != null)
        {
            noCallback();
        }
    }
}
