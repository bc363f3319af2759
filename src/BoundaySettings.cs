/*
 * Edits a shared flight boundary (take-off altitude, minimum and maximum altitude, boundary width
 * and map scale) through five dropdowns. Each edit is mirrored to other clients as dropdown
 * indices through the "boundarysettingsSync" extension request. UpdateBoundaryData applies
 * incoming index syncs straight to the dropdowns, so every client must use the same option arrays
 * in the same order. Saving sends the chosen values, not indices, through "boundarysettings".
 * InitBoundarySettings maps the values stored in SmartfoxManager.boundarySFSO back to indices by
 * looking them up in the option arrays.
 */
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoundaySettings : MonoBehaviour
{

    public BoundaryDropDown takeOffDropdown;
    public BoundaryDropDown minAltitudeDropdown;
    public BoundaryDropDown maxAltitudeDropdown;
    public BoundaryDropDown boundaryWidthDropdown;
    public BoundaryDropDown mapScaleDropdown;
    public Button saveButton;

    /// <summary>
    /// The last take-off index taken from the stored settings; OnTakeOffChanged reverts to it when
    /// a choice falls outside the altitude range. Only InitBoundarySettings sets it, so until
    /// stored settings arrive it stays 0, which is 50 ft.
    /// </summary>
    private int takeOffValue;

    // Dropdown options
    private static float[] MapScaleOptions = { 1f, 1.25f, 1.5f, 2f, 5f, 10f };
    /// <summary>
    /// Array.IndexOf returns the first match, so a stored width of 15000 always resolves to the
    /// first 15000 entry.
    /// </summary>
    private static int[] widthOptions = { 100, 250, 500, 750, 1000, 2500, 5000, 10000, 15000, 15000, 20000, 25000 };
    private static int[] takeoffOptions = { 50, 75, 100, 125, 150, 175, 200 };
    private static int[] MinAltitudeOptions = { -200, -175, -150, -125, -100, -75, -50, -25, 0, 25, 50, 75, 100, 125, 150, 175, 200 };
    private static int[] MaxAltitudeOptions = { 100, 125, 150, 175, 200, 225, 250, 300, 325, 350, 375, 400, 500, 600, 700, 800, 900 };

    void Start()
    {

        // Populate the dropdowns
        List<string> strings = new List<string>(MapScaleOptions.Length);
        for (int i = 0; i < MapScaleOptions.Length; i++)
        {
            strings.Add(MapScaleOptions[i].ToString());
        }

        // Map scale labels are plain numbers with no unit, unlike the other dropdowns, which
        // PopulateDropdown suffixes with " ft".
        mapScaleDropdown.SetSourcesList(strings);

        PopulateDropdown(takeOffDropdown, takeoffOptions);
        PopulateDropdown(minAltitudeDropdown, MinAltitudeOptions);
        PopulateDropdown(maxAltitudeDropdown, MaxAltitudeOptions);
        PopulateDropdown(boundaryWidthDropdown, widthOptions);



        // Add listeners to dropdowns
        takeOffDropdown.OnCurrentDropDownValueChanged += OnTakeOffChanged;
        mapScaleDropdown.OnCurrentDropDownValueChanged += OnValueChanged;
        minAltitudeDropdown.OnCurrentDropDownValueChanged += OnValueChanged;
        maxAltitudeDropdown.OnCurrentDropDownValueChanged += OnValueChanged;
        boundaryWidthDropdown.OnCurrentDropDownValueChanged += OnValueChanged;

        // These static events keep a reference to this component, hence the matching unsubscribes
        // in OnDestroy.
        SmartfoxManager.onBoundarySettings += InitBoundarySettings;
        TSfsManager.onBoundarySyncReceived += UpdateBoundaryData;

        // Applies any settings that were stored before this component subscribed.
        InitBoundarySettings();




    }
    void OnDestroy()
    {
        SmartfoxManager.onBoundarySettings -= InitBoundarySettings;
        TSfsManager.onBoundarySyncReceived -= UpdateBoundaryData;
    }

    void OnEnable()
    {
    }

    void PopulateDropdown(BoundaryDropDown dropdown, int[] options)
    {
        List<string> strings = new List<string>(options.Length);
        for (int i = 0; i < options.Length; i++)
        {
            strings.Add(options[i].ToString() + " ft");
        }

        dropdown.SetSourcesList(strings);
    }


    void OnTakeOffChanged()
    {
        // Accepts a take-off altitude only inside the selected range, bounds included. Example:
        // min index 8 (0 ft) and max index 0 (100 ft) accept a take-off of 100 ft but reject 125
        // ft, which snaps back to the stored index.
        int value = takeoffOptions[takeOffDropdown.Value];
        if (value >= MinAltitudeOptions[minAltitudeDropdown.Value]
            && value <= MaxAltitudeOptions[maxAltitudeDropdown.Value])
        {
            OnValueChanged();
        }
        else
        {
            takeOffDropdown.Value = takeOffValue;

        }
    }

    void OnValueChanged()
    {
        saveButton.interactable = true;
        // Sends indices, not values; receivers apply them with UpdateBoundaryData.
        Network.MessageDispatcher.Instance.SendExtensionRequest("boundarysettingsSync", MakeBoundaryRoomObject());
    }




    // Button Press
    public void OnSave()
    {
        Debug.Log("On save");
        Network.MessageDispatcher.Instance.SendExtensionRequest("boundarysettings", MakeBoundarySettingsObject());
    }

    /// <summary>
    /// Converts each selected index to its option value; the float map scale is widened to a double
    /// for PutDouble.
    /// </summary>
    ISFSObject MakeBoundarySettingsObject()
    {
        SFSObject sfo = new SFSObject();

        sfo.PutInt("wd", widthOptions[boundaryWidthDropdown.Value]);
        sfo.PutInt("maxa", MaxAltitudeOptions[maxAltitudeDropdown.Value]);
        sfo.PutInt("mina", MinAltitudeOptions[minAltitudeDropdown.Value]);
        sfo.PutInt("ta", takeoffOptions[takeOffDropdown.Value]);
        sfo.PutDouble("ms", MapScaleOptions[mapScaleDropdown.Value]);
        return sfo;
    }

    ISFSObject MakeBoundaryRoomObject()
    {
        SFSObject sfo = new SFSObject();

        sfo.PutInt("wdi", boundaryWidthDropdown.Value);
        sfo.PutInt("maxai", maxAltitudeDropdown.Value);
        sfo.PutInt("minai", minAltitudeDropdown.Value);
        sfo.PutInt("tai", takeOffDropdown.Value);
        sfo.PutInt("msi", mapScaleDropdown.Value);
        return sfo;
    }

    void UpdateBoundaryData(ISFSObject data)
    {

        boundaryWidthDropdown.Value = data.GetInt("wdi");

        maxAltitudeDropdown.Value = data.GetInt("maxai");

        minAltitudeDropdown.Value = data.GetInt("minai");
        takeOffDropdown.Value = data.GetInt("tai");
        mapScaleDropdown.Value = data.GetInt("msi");


    }


    void InitBoundarySettings()
    {
        Debug.Log("Boundary Room var update");

        if( SmartfoxManager.boundarySFSO != null )
        {
            // IndexOf yields -1 when a stored value is not one of the options, and that -1 is
            // passed to the dropdown as it is.
            int boundaryWidthValue = Array.IndexOf(widthOptions, SmartfoxManager.boundarySFSO.GetInt("wd"));
            int maxAltValue = Array.IndexOf(MaxAltitudeOptions, SmartfoxManager.boundarySFSO.GetInt("maxa"));
            int minAltValue = Array.IndexOf(MinAltitudeOptions, SmartfoxManager.boundarySFSO.GetInt("mina"));
            int takeOffValue = Array.IndexOf(takeoffOptions, SmartfoxManager.boundarySFSO.GetInt("ta"));

            // The double is narrowed to float so it compares equal to the float options; for
            // example, 1.25 converts exactly and matches index 2.
            int scalevalue = Array.IndexOf(MapScaleOptions, (float)SmartfoxManager.boundarySFSO.GetDouble("ms"));

            takeOffDropdown.Value = takeOffValue;
            mapScaleDropdown.Value = scalevalue;
            minAltitudeDropdown.Value = minAltValue;
            maxAltitudeDropdown.Value = maxAltValue;
            boundaryWidthDropdown.Value = boundaryWidthValue;

            // The local variable above shadows the field, so the take-off index is copied into the
            // field here for OnTakeOffChanged.
            this.takeOffValue = takeOffValue;

        }
    }

}
