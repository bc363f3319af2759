/*
 * Checks the stored passcode with the server again whenever the app gains or loses focus, or
 * pauses or resumes. A result of 0, or any request error, loads LoadingScene. Any other result
 * leaves the current scene in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class ValidatePasscode : MonoBehaviour
{
    void Awake()
    {
        Debug.Log("Validate passcode");

    }

    // Update is called once per frame
    void Update()
    {
        Debug.Log("Validate passcode");
    }

    /// <summary>
    /// Runs both when focus is gained and when it is lost, and often alongside OnApplicationPause,
    /// so several checks can be running at once.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        Debug.Log("Validate passcode");
        StartCoroutine(ValidateServer(GameManager.currentPasscode));
    }

    void OnApplicationPause(bool pauseStatus)
    {
        StartCoroutine(ValidateServer(GameManager.currentPasscode));
    }

    IEnumerator ValidateServer(string passcode)
    {
        GameManager.currentPasscode = passcode;

        // A null passcode is sent as an empty string.
        string url = GameManager.GetApiUrl("Passcode", UnityWebRequest.EscapeURL(passcode ?? string.Empty));

        WWW www = new WWW(url);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            var obj = new JSONObject(www.text, -2, false, false);

            Debug.Log(www.text);

            Debug.Log("result  " + obj["result"].n.ToString());

            // Only 0 is acted on, and a missing or non-numeric result is cast to whatever number
            // the parser reports.
            switch ((int)obj["result"].n)
            {
                case 0: OnPasscodeValidateFailed(); break;
            }
        }
        else
        {

            Debug.Log(www.error);

            SceneManager.LoadSceneAsync("LoadingScene");

        }

    }

    void OnPasscodeValidateFailed()
    {
        SceneManager.LoadSceneAsync("LoadingScene");
    }
}
