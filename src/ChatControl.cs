/*
 * Toggles the chat window between shown and hidden on each chat button click.
 */
using UnityEngine;

public class ChatControl : MonoBehaviour
{
    public GameObject chatWindow;

    public void ChatButtonClicked()
    {
        chatWindow.SetActive(!chatWindow.activeSelf);
    }
}
