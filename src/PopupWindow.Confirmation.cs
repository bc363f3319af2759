/*
 * Fills in a confirmation popup. Each button runs its callback and then destroys the popup, so the
 * popup is used once and both callbacks must be non-null.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class PopupWindow : MonoBehaviour
{
    [SerializeField] private TMP_Text messageText;
    [SerializeField] private Button yesButton;
    [SerializeField] private Button cancelButton;

    public void SetupConfirmationPopup(string message, Action acceptCallback, Action cancelCallback)
    {
        messageText.text = message;
        yesButton.onClick.AddListener(delegate
        {
            acceptCallback();
            Destroy(gameObject);
        });
        cancelButton.onClick.AddListener(delegate
        {
            cancelCallback();
            Destroy(gameObject);
        });
    }
}
