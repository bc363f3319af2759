/*
 * Downloads the enterprise, basic and pro configuration texts one after another, keeps each, and
 * applies the one whose tier is saved under the "config" player preference. Applying parses the
 * JSON into configData and copies its settings into static flags here and in GameManager, which
 * the rest of the program reads. cta switches tier later, reapplying a stored text once loading
 * has finished and saving the choice; ctd, cte and ctf hand out cockpit entries of the applied
 * tier.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;
using Sfs2X.Entities.Data;
using UnityEngine.Networking;

public class ConfigLoader : MonoBehaviour
{
    public static string configurl;
    public static string configurlPro;
    public static string configurlEnterprise;
    /// <summary>
    /// Index of the selected tier, one of the CONFIG_ values; saved by cta under the "config" key.
    /// </summary>
    public static int currentConfig;
    public const int CONFIG_ENTERPRISE = 2;
    public const int CONFIG_PRO = 1;
    public const int CONFIG_BASIC = 0;

    /// <summary>
    /// Null until a tier is applied; the cockpit lookups below read it without a check.
    /// </summary>
    public static JSONObject configData;

    public static bool leftStick = false;
    public static bool rightStick = false;
    public static bool xrController = false;
    public static bool xrHead = false;

    public static bool isStereo = false;    

    public static int videWidth = 1920;
    public static int videoHeight = 1080;

    public static string videoUrl = "localGame://webrtc/unity.html";

    public static bool inputVertical = false;
    public static bool startMessage = false;
    public static bool standardMode = false;
    /// <summary>
    /// Replaced by a tier's "forcevectorscale" number when it has one.
    /// </summary>
    public static float forcevectorscale = 0.2f; //default value
    public static bool presetsEnable = true;

    /// <summary>
    /// Each is set when its download succeeds and cleared only by Reset; together they give bcxy.
    /// </summary>
    private static bool preInConfig = false;
    private static bool proInConfig = false;
    private static bool enterpriseInConfig = false;

    /// <summary>
    /// Kept so cta can reapply a tier without downloading again; a failed download leaves its text
    /// null.
    /// </summary>
    private static string configDataPro;
    private static string configDataPre;
    private static string configDataEnterprise;
    /// <summary>
    /// Set after all three requests finish, whether or not they succeeded.
    /// </summary>
    public static bool init = false;
    public static bool bcxy
    {
        get
        {
            return preInConfig || proInConfig || enterpriseInConfig;
        }
    }
    /// <summary>
    /// True for the pro tier, or whenever GameManager.lastSceneIndex is 0.
    /// </summary>
    public static bool bcxz
    {
        get
        {
            return currentConfig == CONFIG_PRO || GameManager.lastSceneIndex == 0;
        }
    }
    public static bool bcya
    {
        get
        {
            return GameManager.lastSceneIndex == 0;
        }
    }
    /// <summary>
    /// Clears only the download flags; stored texts, configData and init keep their values.
    /// </summary>
    public static void Reset()
    { 
        preInConfig = false;
        proInConfig = false;
        enterpriseInConfig = false;
    }

    /// <summary>
    /// Each response is applied only if currentConfig names its tier when the response arrives, so
    /// a cta call during loading makes a later response apply the new tier. Being async void, it
    /// cannot be awaited; init tells when it has finished.
    /// </summary>
    public static async void Load()
    {
        currentConfig=PlayerPrefs.GetInt("config", CONFIG_BASIC);
        using (UnityWebRequest request = UnityWebRequest.Get(configurlEnterprise))
        {
            await request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                configDataEnterprise = request.downloadHandler.text;

                if(currentConfig == CONFIG_ENTERPRISE)
                {
                    configChanges(configDataEnterprise);
                }

                enterpriseInConfig = true;
            }
        }
        using (UnityWebRequest request = UnityWebRequest.Get(configurl))
        {
            await request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                configDataPre = request.downloadHandler.text;

                if (currentConfig == CONFIG_BASIC)
                {
                    configChanges(configDataPre);
                }
                preInConfig = true; 
            }
        }
        using (UnityWebRequest request = UnityWebRequest.Get(configurlPro))
        {
            await request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                configDataPro = request.downloadHandler.text;
                if (currentConfig == CONFIG_PRO)
                {
                    configChanges(configDataPro);
                }
                proInConfig = true;
            }
        }
        init = true;

    }

    /// <summary>
    /// An unchanged tier does nothing. Before init the new tier is only recorded and saved, and
    /// Load applies whichever response matches. Any value other than 1 or 2 applies the basic text.
    /// </summary>
    public static void cta(int config)
    {
        Debug.Log("config changes " + config);

        if (currentConfig != config)
        {
            currentConfig = config;
            if (init)
            {
                if(currentConfig == CONFIG_ENTERPRISE)
                {
                    configChanges(configDataEnterprise);
                }
                else if(currentConfig == CONFIG_PRO)
                {
                    configChanges(configDataPro);
                }
                else
                {
                    configChanges(configDataPre);
                }
            }

            PlayerPrefs.SetInt("config", currentConfig);
            PlayerPrefs.Save();

        }
    }

    /// <summary>
    /// Settings a tier omits keep the previous tier's values: mode "standard" sets standardMode but
    /// no mode clears it, and presets, is_mgi, forcevectorscale and video details change only when
    /// present.
    /// </summary>
    private static void configChanges(string configdata)
    {
        configData = new JSONObject(configdata, -2, false, false);

        if (configData.HasField("mode") && configData["mode"].str == "standard")
        {
            standardMode = true;
        }

        if (configData.HasField("presets"))
        {
            presetsEnable = configData["presets"].b;
        }

        if (configData.HasField("is_mgi"))
        {
            is_mgi = configData["is_mgi"].b;
        }

        // If several entries have key "controls", the last one wins.
        for (int i = 0; i < configData["cockpit"].Count; i++)
        {
            if (configData["cockpit"][i]["key"].str == "controls")
            {
                JSONObject settings = configData["cockpit"][i];
                leftStick = settings["leftstick"].b;
                rightStick = settings["rightstick"].b;
                xrController = settings["xrcontroller"].b;
                xrHead = settings["xrhead"].b;
            }
            // A "markers" entry shows the scan missions' markers and ground cameras.
            if (configData["cockpit"][i]["key"].str == "markers")
            {
                GameManager.showMissionMarkers = true;
            }
        }

        if (configData.HasField("forcevectorscale"))
        {
            forcevectorscale = configData["forcevectorscale"].n;
        }

        if (configData.HasField("videodetails"))
        {
            // Quality 0, 1 or 2 picks the "high", "medium" or "low" block; any other value leaves
            // the video settings unchanged.
            switch (VideoQuality.instance.value)
            {
                case 0:
                    applyConfig("high");
                    break;
                case 1:
                    applyConfig("medium");
                    break;
                case 2:
                    applyConfig("low");
                    break;

            }

        }

    }

    /// <summary>
    /// Copies one quality block's size and normal and zoomed field-of-view numbers into
    /// GameManager; sizes are truncated, e.g. 1280.9 becomes 1280.
    /// </summary>
    private static void applyConfig(string key)
    {
        GameManager.videoWidth = (int)configData["videodetails"][key]["width"].n;
        GameManager.videoHeight = (int)configData["videodetails"][key]["height"].n;
        GameManager.fieldOfViewX = (float)configData["videodetails"][key]["fovh"].n;
        GameManager.fieldOfViewY = (float)configData["videodetails"][key]["fovv"].n;
        GameManager.zoomFieldOfViewX = (float)configData["videodetails"][key]["fovhzoom"].n;
        GameManager.zoomFieldOfViewY = (float)configData["videodetails"][key]["fovvzoom"].n;
    }


    /// <summary>
    /// Returns the elements of the first cockpit entry keyed "left", or null if none is; cte and
    /// ctf do the same for "right" and "settings".
    /// </summary>
    public static JSONObject ctd()
    {
        for (int i = 0; i < configData["cockpit"].Count; i++)
        {
            if (configData["cockpit"][i]["key"].str == "left")
            {
                return configData["cockpit"][i]["elements"];
            }
        }
        return null;

    }

    public static JSONObject cte()
    {
        for (int i = 0; i < configData["cockpit"].Count; i++)
        {
            if (configData["cockpit"][i]["key"].str == "right")
            {
                return configData["cockpit"][i]["elements"];
            }
        }
        return null;

    }

    public static JSONObject ctf()
    {
        for (int i = 0; i < configData["cockpit"].Count; i++)
        {
            if (configData["cockpit"][i]["key"].str == "settings")
            {
                return configData["cockpit"][i]["elements"];
            }
        }
        return null;

    }

    /// <summary>
    /// The applied tier's cockpit entries (each with "key" and "elements").
    /// </summary>
    public static JSONObject getConfig()
    {
        return configData["cockpit"];
    }

    /// <summary>
    /// True while the basic tier is the current one.
    /// </summary>
    public static bool uiBasic
    {
        get
        {
            return currentConfig == CONFIG_BASIC;
        }
    }

    /// <summary>
    /// True while the enterprise tier is the current one.
    /// </summary>
    public static bool bIsEnterpriseMode
    {
        get
        {
            return currentConfig == CONFIG_ENTERPRISE;
        }
    }

    /// <summary>
    /// Set only from an applied tier's "is_mgi" field.
    /// </summary>
    public static bool is_mgi = false;
}
