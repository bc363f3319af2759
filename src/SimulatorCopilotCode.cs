/*
 * Fetches a passcode over HTTP and shows it in a text field, using the room id held in
 * SimulatorMenu.leftCodeRID. GetCopilotCode starts a coroutine that sends a GET request built by
 * GameManager.GetApiUrl. When the JSON reply's success field is 1, the coroutine writes the
 * rightPasscode string into codeText.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Core;


public class SimulatorCopilotCode : MonoBehaviour
{
    [SerializeField]
    private GameObject getCodeButton;
    [SerializeField]
    private Text codeText;

    void Start()
    {
        // The button and code text are shown only when GameManager.IsProductionUser() returns true.
        if(GameManager.IsProductionUser()==true)
        {
            getCodeButton.SetActive(true);
            codeText.gameObject.SetActive(true);
            
        }
        else
        {
            getCodeButton.SetActive(false);
            codeText.gameObject.SetActive(false);
        }
    }
    public void GetCopilotCode()
    {



            StartCoroutine(GetSimulatorCopilotCode());
            


    }

    IEnumerator GetSimulatorCopilotCode()
    {
        // leftCodeRID is static, and SimulatorMenu assigns it from a successful SimulatorCode
        // reply; before that assignment it is null.
        UnityWebRequest www = UnityWebRequest.Get(GameManager.GetApiUrl("SimulatorCopilotCode", SimulatorMenu.leftCodeRID));
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log("Error");

        }
        else
        { 
           
            var json = new JSONObject(www.downloadHandler.text);
            
                // A network or HTTP error, or any success value other than 1, leaves the text as
                // it was.
                if ((int)json["success"].n == 1)
                {
                    codeText.text = json["rightPasscode"].str??"";
                }

        }

       // Both branches reach this line, so the request is disposed after errors as well.
       www.Dispose(); 

    }

}
