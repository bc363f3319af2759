/*
 * Shows the server connection state as a coloured image and a text label. Start subscribes to the
 * disconnect and relogin events and sets the first state by whether a room exists, and OnDestroy
 * unsubscribes. A disconnect shows a red "Reconnecting" and a relogin shows a green "connected".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SmartfoxConnectionMessage : MonoBehaviour
{
    [SerializeField]
    Image statusImage;
    [SerializeField]
    Text statusText;

    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.onSenseOff += HandleonDisconnectTCP;
        SmartfoxManager.OnRelogin += HandleonReconnectTCP;
        // SmartfoxManager.instance must already exist when Start runs.
        if(SmartfoxManager.instance.myRoom != null)
        {
            HandleonReconnectTCP();
        }
        else
        {
            HandleonDisconnectTCP();
        }
        
    }


    void OnDestroy(){

        SmartfoxManager.onSenseOff -= HandleonDisconnectTCP;
        SmartfoxManager.OnRelogin -= HandleonReconnectTCP;
    }

    public void HandleonDisconnectTCP(){
        statusText.text = "Reconnecting";
        statusImage.color = Color.red;
    }
    public void HandleonReconnectTCP(){
        statusText.text = "connected";
        statusImage.color = Color.green;
    }
        
    
    
    
}
