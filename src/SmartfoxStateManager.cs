/*
 * Switches between the login and lobby screens, leaving one of the two objects active; Awake
 * publishes the latest instance through the static field.
 */
using UnityEngine;

public class SmartfoxStateManager : MonoBehaviour
{
    public static SmartfoxStateManager instace;

    public GameObject loginObect;
    public GameObject lobbyObject;

    private void Awake()
    {
        instace = this;
    }

    public void ShowLoginScreen()
    {
        loginObect.SetActive(true);
        lobbyObject.SetActive(false);
    }

    public void ShowLobbyScreen()
    {
        loginObect.SetActive(false);
        lobbyObject.SetActive(true);
    }
}
