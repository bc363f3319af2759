/*
 * Popup for choosing a server address and a private-server flag, both kept in PlayerPrefs and
 * mirrored in static fields for other code. Start loads them and, when the private flag is set,
 * opens the popup with the toggle on. Save stores the values and closes the popup after 0.3
 * seconds. Close updates only the static fields and does not save. Test sends an HTTP GET to the
 * typed address and logs the outcome.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Logging;
using Sfs2X.Core;
using Sfs2X.Entities.Data;

public class ServerSettingsPopup : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField inputField;
    [SerializeField]
    private Toggle privateToggle;
    [SerializeField]
    GameObject popupObject;
    /// <summary>
    /// Set to 1 when the private server is chosen and 0 otherwise; the default is 0.
    /// </summary>
    public static int privateServerSelected;
    SmartFox smartFox;
    public static string serverip;
    void Start()
    {
        privateServerSelected = PlayerPrefs.GetInt("prs_selected", 0);
        // Defaults to the local loopback address when nothing was saved.
        serverip = PlayerPrefs.GetString("serverip", "127.0.0.1");


        inputField.text = serverip;
        Debug.Log(this.gameObject.activeSelf.ToString() + "privateServerSelected " + privateServerSelected);

        if (privateServerSelected == 1)
        {
            privateToggle.isOn = true;
            popupObject.SetActive(true);
            StartCoroutine(lateToggle());
        }
    }

    /// <summary>
    /// Turns the toggle on once more at the end of the frame, after Start has activated the popup
    /// object.
    /// </summary>
    IEnumerator lateToggle()
    {
        yield return new WaitForEndOfFrame();
        privateToggle.isOn = true;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SaveClicked()
    {
        Debug.Log("savestarted");
        serverip = inputField.text;
        privateServerSelected = privateToggle.isOn ? 1 : 0;
        PlayerPrefs.SetInt("prs_selected", privateServerSelected);
        PlayerPrefs.SetString("serverip", serverip);
        PlayerPrefs.Save();
        Debug.Log("saved");
        StartCoroutine(closeLate());
    }




    IEnumerator closeLate()
    {
        yield return new WaitForSeconds(.3f);
        popupObject.SetActive(false);
    }

    /// <summary>
    /// Values changed here last only for this session, since nothing is written to PlayerPrefs.
    /// </summary>
    public void CloseClicked()
    {
        privateServerSelected = privateToggle.isOn ? 1 : 0;
        serverip = inputField.text;
        popupObject.SetActive(false);
    }
    public void TestClicked()
    {
        StartCoroutine(testCo());
    }

    IEnumerator testCo()
    {
        string uriRequest = "http://" + inputField.text + "/";
        using (UnityWebRequest www = UnityWebRequest.Get(uriRequest))
        {
            yield return www.SendWebRequest();
            //Handle Error
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log("Server Error");
            }
            else
            {
                string responseText = www.downloadHandler.text;
                Debug.Log("string " + responseText);
            }
        }

    }

    /// <summary>
    /// Only clears the field; the saved values change on the next save.
    /// </summary>
    public void ResetClicked()
    {
        inputField.text = "";
    }
}
