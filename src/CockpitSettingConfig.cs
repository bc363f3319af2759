/*
 * Turns on the cockpit UI sections named in the JSON array from ConfigLoader.getConfig(). Start
 * walks the top-level entries by their "key" string and hands each entry's "elements" array to
 * LoadSettings or LoadMission. LoadSettings in turn passes its "general" and "enterprise" entries
 * to LoadGeneral and loadEnterprise. Objects are only activated, never deactivated, so anything
 * the config leaves out keeps its scene state. Keys must match exactly, case included, and unknown
 * keys are ignored. A "photofrequency" entry also overwrites the two static format minimums.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class CockpitSettingConfig : MonoBehaviour
{
    [Header("main tabs")]
    [SerializeField]
    private GameObject settingsTab;
    [SerializeField]
    private GameObject missionTab;
    [SerializeField]
    private GameObject photoPreview;

    [Header("setting sub tabs")]
    [SerializeField]
    private GameObject enterpriseTab;

    [Header("mission sub tabs")]
    [SerializeField]
    private GameObject circle;
    [SerializeField]
    private GameObject panorama;
    [SerializeField]
    private GameObject waypiont;
    [SerializeField]
    private GameObject area;

    [Header("General")]
    [SerializeField]
    private GameObject pushtotalk;
    [SerializeField]
    private GameObject videostream;
    [SerializeField]
    private GameObject videofocus;
    [SerializeField]
    private GameObject videovolume;
    [SerializeField]
    private GameObject vibration;

    [Header("Enterprise")]
    [SerializeField]
    private GameObject waypoint_speed;
    [SerializeField]
    private GameObject angular_rate;
    [SerializeField]
    private GameObject photofrequency;

    /// <summary>
    /// Static minimums for the two photo frequency formats. The defaults 1 and 2 hold until a
    /// config with a "photofrequency" enterprise entry overwrites them, and as statics they outlive
    /// this component.
    /// </summary>
    public static int photofreqformat0min = 1;
    public static int photofreqformat1min = 2;

    [SerializeField]
    private GameObject waypointphoto_distance;
    [SerializeField]
    private GameObject autoimagestart;
    [SerializeField]
    private GameObject panoramaSetting;
    [SerializeField]
    private GameObject cameralighting;
    [SerializeField]
    private GameObject camerascandirection;
    [SerializeField]
    private GameObject returnhomealtitude;
    [SerializeField]
    private GameObject howertime;
    [SerializeField]
    private GameObject returnhometime;
    [SerializeField]
    private GameObject imagecategory;
    [SerializeField]
    private GameObject boundaries;



    void Start()
    {

        JSONObject config = ConfigLoader.getConfig();
        // Several top-level entries may share a key; each is processed in order, and activating an
        // object twice has no further effect.
        for (int i = 0; i < config.Count; i++)
        {
            if (config[i]["key"].str == "settings")
            {
                LoadSettings(config[i]["elements"]);
            }
            else if (config[i]["key"].str == "mission")
            {
                LoadMission(config[i]["elements"]);
            }
            else if (config[i]["key"].str == "photopreview")
            {
                // The photopreview entry's elements are not read; its presence alone shows the
                // panel.
                photoPreview.SetActive(true);
            }

        }
    }

    void LoadMission(JSONObject missionArray)
    {

        // The mission tab is shown as soon as a mission entry exists, even when its elements hold
        // no known key.
        missionTab.SetActive(true);

        for (int i = 0; i < missionArray.Count; i++)
        {
            switch (missionArray[i]["key"].str)
            {
                case "circle":
                    circle.SetActive(true);

                    break;
                case "panorama":
                    panorama.SetActive(true);
                    break;
                // The key is matched with this exact spelling, so the config must use "waypiont"
                // as well.
                case "waypiont":
                    waypiont.SetActive(true);
                    break;
                case "area":
                    area.SetActive(true);
                    break;
            }
        }


    }

    void LoadSettings(JSONObject settingsArray)
    {
        // Shown for any settings entry, even when neither sub-group is present.
        settingsTab.SetActive(true);

        for (int i = 0; i < settingsArray.Count; i++)
        {
            if (settingsArray[i]["key"].str == "general")
            {
                LoadGeneral(settingsArray[i]["elements"]); // load general option

            }
            else if (settingsArray[i]["key"].str == "enterprise")
            {
                loadEnterprise(settingsArray[i]["elements"]); // load enterprise option

            }
        }
    }

    void LoadGeneral(JSONObject general)
    {

        for (int i = 0; i < general.Count; i++)
        {
            switch (general[i]["key"].str)
            {
                case "pushtotalk":
                    pushtotalk.SetActive(true);
                    break;
                case "videostream":
                    videostream.SetActive(true);
                    break;
                case "videovolume":
                    videovolume.SetActive(true);

                    // An optional "volume" field is only detected and logged; its value is not
                    // applied here.
                    if(general[i].HasField("volume"))
                    {
                        Debug.Log(" volume updated");
                    }
                    break;

                case "vibration":
                    vibration.SetActive(true);
                    break;
                default:
                    break;
            }
        }

    }

    void loadEnterprise(JSONObject enterpriseArray)
    {
        // The enterprise tab is shown for any enterprise entry, whatever its elements hold.
        enterpriseTab.SetActive(true);


        for (int i = 0; i < enterpriseArray.Count; i++)
        {
            switch (enterpriseArray[i]["key"].str)
            {

                case "waypoint_speed":
                    waypoint_speed.SetActive(true);
                    break;
                case "angular_rate":
                    angular_rate.SetActive(true);
                    break;
                case "photofrequency":
                    photofrequency.SetActive(true);
                    // The .n number is cast to int, which truncates toward zero, so 2.9 becomes 2;
                    // both fields are read without a HasField check.
                    photofreqformat0min = (int)enterpriseArray[i]["format0min"].n;
                    photofreqformat1min = (int)enterpriseArray[i]["format1min"].n;
                    break;
                case "waypointphoto_distance":
                    waypointphoto_distance.SetActive(true);
                    break;

                case "autoimagestart":
                    autoimagestart.SetActive(true);
                    break;

                case "panorama":
                    panoramaSetting.SetActive(true);
                    break;

                case "cameralighting":
                    cameralighting.SetActive(true);
                    break;

                case "camerascandirection":
                    camerascandirection.SetActive(true);
                    break;

                case "returnhomealtitude":
                    returnhomealtitude.SetActive(true);
                    break;

                // The config key "hovertime" activates the howertime field.
                case "hovertime":
                    howertime.SetActive(true);
                    break;

                case "returnhometime":
                    returnhometime.SetActive(true);
                    break;

                case "imagecategory":
                    imagecategory.SetActive(true);
                    break;

                case "boundaries":
                    boundaries.SetActive(true);
                    break;
                default:
                    break;

            }
        }
    }



}
