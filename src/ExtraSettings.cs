/*
 * Edits drone extra settings (image category, hover time, return-home time and return-home
 * altitude) and keeps them in step with other clients, but only when GameStateManager.droneConfig
 * is set. LoadImageCategoryList fetches the category list from a web API and caches it in the
 * static categoryData, and ParseImageCategoryJSON turns it into dropdown labels. Each edit
 * broadcasts dropdown indices through "extrasettingsSync", and UpdateExtraSettingsObject applies
 * incoming indices. OnSave sends the underlying values through "extrasettings" and, if the
 * category changed, reports the chosen category id to the web API. InitExtraSettings maps values
 * stored in SmartfoxManager.extraSettingsSFSO back to indices.
 */
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ExtraSettings : MonoBehaviour
{
    // Dropdowns
    public BoundaryDropDown imageCategoryDropdown;
    public BoundaryDropDown hoverTimeDropdown;
    public BoundaryDropDown returnHomeTimeDropdown;
    public BoundaryDropDown returnHomeAltitudeDropdown;
    public Button saveButton;

    /// <summary>
    /// The parsed category response, shared between instances. Start reuses it if present, and
    /// OnDestroy clears it so the next instance fetches a fresh list.
    /// </summary>
    public static JSONObject categoryData;


    // Dropdown options
    private static int[] returnHomeTimeOptions = { 10, 20, 30, 40, 50, 60, 90, 120, 150, 180 };
    private static int[] returnHomeAltitudeOptions = { 100, 150, 200, 250, 300, 350, 400 };

    /// <summary>
    /// Set when the user picks a category and cleared on save, so the web upload happens once per
    /// change.
    /// </summary>
    private bool imgCat_changed = false;

    /// <summary>
    /// Counts failed category fetches. It is never reset, so each component makes at most three
    /// requests.
    /// </summary>
    int loadImgCatAttempt;

    void Start()
    {

        if (GameStateManager.droneConfig)
        {
            // Hover time reuses the return-home time options, so both dropdowns offer the same ten
            // values in seconds.
            PopulateDropdown(hoverTimeDropdown, returnHomeTimeOptions, " s");
            PopulateDropdown(returnHomeTimeDropdown, returnHomeTimeOptions, " s");
            PopulateDropdown(returnHomeAltitudeDropdown, returnHomeAltitudeOptions, " ft");

            hoverTimeDropdown.OnCurrentDropDownValueChanged += OnValueChanged;
            returnHomeTimeDropdown.OnCurrentDropDownValueChanged += OnValueChanged;
            returnHomeAltitudeDropdown.OnCurrentDropDownValueChanged += OnValueChanged;

            SmartfoxManager.onExtraSettings += InitExtraSettings;

            TSfsManager.onExtraSettingsSyncReceived += UpdateExtraSettingsObject;
            if (categoryData != null)
            {
                ParseImageCategoryJSON();
            }
            else
            {

                // Without a cached list the category dropdown stays empty until the request
                // succeeds, and InitExtraSettings below sets only the other three dropdowns.
                StartCoroutine(LoadImageCategoryList());
            }
            InitExtraSettings();
        }
    }


    void OnDestroy()
    {
        if (GameStateManager.droneConfig)
        {
            SmartfoxManager.onExtraSettings -= InitExtraSettings;

            TSfsManager.onExtraSettingsSyncReceived -= UpdateExtraSettingsObject;
        }
        categoryData = null;
    }

    void PopulateDropdown(BoundaryDropDown dropdown, int[] options, string unit)
    {
        List<string> strings = new List<string>(options.Length);
        for (int i = 0; i < options.Length; i++)
        {
            strings.Add(options[i].ToString() + unit);
        }

        dropdown.SetSourcesList(strings);
    }



    IEnumerator LoadImageCategoryList()
    {
        string url = GameManager.GetApiUrl("ImageCategory", GameManager.player_id.ToString());

        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            yield return webRequest.SendWebRequest();
           
            // CHECK FOR ERRORS
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log("Error loading tImageCategory List");
                yield return new WaitForSeconds(5f);
                // Example: the first two failures raise the counter to 1 and then 2, each starting
                // a retry after 5 seconds. The third failure makes it 3 and stops, for three
                // requests in total.
                loadImgCatAttempt = loadImgCatAttempt + 1;
                if (loadImgCatAttempt < 3)
                {
                    StartCoroutine(LoadImageCategoryList());
                }
             
            }
            else // NO ERRORS 
            {
                string result = webRequest.downloadHandler.text;
                // Show results as text
                Debug.Log($"image category  json {result}");

                // This is assigned before the success check, so categoryData holds the response
                // whether or not success equals 1.
                categoryData = new JSONObject(result, -2, false, false);

                if (categoryData["success"].n == 1)
                {
                    ParseImageCategoryJSON();
                }
                else
                {
                    yield return new WaitForSeconds(5f);
                    loadImgCatAttempt = loadImgCatAttempt + 1;
                    if (loadImgCatAttempt < 3)
                        StartCoroutine(LoadImageCategoryList());
                }
                

            }
        } // end using statement
    }

    void ParseImageCategoryJSON()
    {
        List<string> strings = new List<string>(categoryData["info"].Count);
        for (int i = 0; i < categoryData["info"].Count; i++)
        {
            string categroyName = categoryData["info"][i]["catName"].str;


            strings.Add(categroyName);
            // This is called on each pass with the growing list, so the last call carries all
            // names; an empty info array leaves the dropdown untouched.
            imageCategoryDropdown.SetSourcesList(strings);
        }

        // Subscribed only once the labels exist; each call to this method adds one more
        // subscription.
        imageCategoryDropdown.OnCurrentDropDownValueChanged += OnImageCatChange;

        // Runs again now that the list exists, so the stored category id can be selected.
        InitExtraSettings();

    }

    IEnumerator ImageCatUpload()
    {
        Debug.Log("ImageCatUpload");
        if (categoryData != null)
        {
            // The id is looked up by dropdown index, which matches the info array order that
            // ParseImageCategoryJSON used to build the labels.
            string catId = categoryData["info"][imageCategoryDropdown.Value]["id"].str;

            // The category id travels as a pilotCatId query parameter appended to the player id
            // argument; the response is not read.
            using (UnityWebRequest webRequest = UnityWebRequest.Get(GameManager.GetApiUrl("ImageCatUpload", GameManager.player_id.ToString() + ("&pilotCatId=" + catId))))
            {
                yield return webRequest.SendWebRequest();

            }
        }

    }


    void OnValueChanged()
    {
        saveButton.interactable = true;
        // Sends indices, the category index included, so other clients need the same category list
        // order.
        Network.MessageDispatcher.Instance.SendExtensionRequest("extrasettingsSync", MakeExtraSettingsRoomObject());

    }

    void OnImageCatChange()
    {
        imgCat_changed = true;
        OnValueChanged();
    }


    // On button press
    public void OnSave()
    {
        Debug.Log("On save");

        Network.MessageDispatcher.Instance.SendExtensionRequest("extrasettings", MakeExtraSettingsObject());

        if (imgCat_changed)
        {
            imgCat_changed = false;
            StartCoroutine(ImageCatUpload());
        }


    }

    /// <summary>
    /// Sends 0 as the category when the category list is not loaded or the id string is not an integer.
    /// </summary>
    ISFSObject MakeExtraSettingsObject()
    {
        SFSObject sfo = new SFSObject();

        int imageCategoryOption = 0;
        if (categoryData != null && categoryData["info"] != null)
        {
            int.TryParse(categoryData["info"][imageCategoryDropdown.Value]["id"].str, out imageCategoryOption);
        }

        sfo.PutInt("cat", imageCategoryOption);
        sfo.PutInt("dh", returnHomeTimeOptions[hoverTimeDropdown.Value]);
        sfo.PutInt("dr", returnHomeTimeOptions[returnHomeTimeDropdown.Value]);
        sfo.PutInt("ra", returnHomeAltitudeOptions[returnHomeAltitudeDropdown.Value]);


        return sfo;
    }

    ISFSObject MakeExtraSettingsRoomObject()
    {
        SFSObject sfo = new SFSObject();

        sfo.PutInt("cati", imageCategoryDropdown.Value);
        sfo.PutInt("dhi", hoverTimeDropdown.Value);
        sfo.PutInt("dri", returnHomeTimeDropdown.Value);
        sfo.PutInt("rai", returnHomeAltitudeDropdown.Value);

        return sfo;
    }

    void UpdateExtraSettingsObject(ISFSObject data)
    {
        imageCategoryDropdown.Value = data.GetInt("cati");
        hoverTimeDropdown.Value = data.GetInt("dhi");
        returnHomeTimeDropdown.Value = data.GetInt("dri");
        returnHomeAltitudeDropdown.Value = data.GetInt("rai");


    }



    void InitExtraSettings()
    {
        Debug.Log("Extra settings Room var update");

        if (SmartfoxManager.extraSettingsSFSO != null)
        {
            // The stored category int becomes a string so it can be compared with the id strings
            // in the list; for example, 7 becomes "7" and selects the entry whose id is "7".
            string iccstring = "" + SmartfoxManager.extraSettingsSFSO.GetInt("cat");
            // IndexOf yields -1 for a stored value that is not in the options, and that -1 goes to
            // the dropdown as it is.
            int hoverVal = Array.IndexOf(returnHomeTimeOptions, SmartfoxManager.extraSettingsSFSO.GetInt("dh"));
            int returnHomeTimeValue = Array.IndexOf(returnHomeTimeOptions, SmartfoxManager.extraSettingsSFSO.GetInt("dr"));
            int raVal = Array.IndexOf(returnHomeAltitudeOptions, SmartfoxManager.extraSettingsSFSO.GetInt("ra"));

            hoverTimeDropdown.Value = hoverVal;
            returnHomeTimeDropdown.Value = returnHomeTimeValue;
            returnHomeAltitudeDropdown.Value = raVal;

            // If no id matches, or the list is not loaded, the category dropdown keeps its current
            // selection.
            if (categoryData != null && categoryData["info"] != null)
            {
                for (int i = 0; i < categoryData["info"].Count; i++)
                {
                    if ("" + categoryData["info"][i]["id"].str == iccstring)
                    {
                        imageCategoryDropdown.Value = i;
                        break;
                    }
                }
            }
        }
    }





}
