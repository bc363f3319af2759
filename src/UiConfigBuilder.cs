/*
 * Generates UI layout JSON for each product tier by setting static tier flags and serializing one
 * SFSObject tree per combination. configbuilder sets flags, calls json_config and writes the
 * result to a file, then changes flags for the next file, so each file reflects exactly the flags
 * set at the moment of its write. json_config fills root settings and two ordered lists,
 * "briefing" and "cockpit", from helper methods that each read the same static flags to add or
 * drop entries. Every helper builds a new object on each call, so one tree is assembled per
 * json_config call.
 */
using UnityEngine;
using System.IO;
using Sfs2X.Entities.Data;

public class UiConfigBuilder
{
    /// <summary>
    /// Global switches read by every builder method. They keep their values between calls, so
    /// json_config output depends on what the last caller left set; configbuilder leaves all of
    /// them false when it finishes.
    /// </summary>
    public static bool standard = false;
    public static bool pro = false;
    public static bool enterprise = true;
    public static bool customracetour = false;
    public static bool robot = false;
    public static bool proGimbal = false;
    public static bool basic = false;

    /// <summary>
    /// Each config entry is an object whose "key" names the element; the builders add fields or an
    /// "elements" array to it.
    /// </summary>
    static ISFSObject Key(string key)
    {
        SFSObject keyObject = new SFSObject();
        keyObject.PutUtfString("key", key);
        return keyObject;
    }
    /// <summary>
    /// Builds an entry keyed "dynamic", with the given name stored under "subkey".
    /// </summary>
    static ISFSObject DynamicKey(string subKey)
    {
        SFSObject keyObject = new SFSObject();
        keyObject.PutUtfString("key", "dynamic");
        keyObject.PutUtfString("subkey", subKey);
        return keyObject;
    }

    public static void menuloader()
    {
        ConfigVariable arrayVariable = new ConfigVariable();
        ConfigVariable arrayValue = new ConfigVariable(ConfigVariable.DataType.ARRAY);
        arrayVariable.SetArrayValue(arrayValue);
    }
    public static void configbuilder()
    {
        // Plain concatenation, so the folder sits beside the data folder rather than inside it: a
        // data path ending in "Assets" gives "Assets_uiconfig".
        string path = UnityEngine.Application.dataPath + "_uiconfig";
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        UnityEngine.Debug.Log("path " + path);

        // Flag sets per file: mobile_enterprise has basic, proGimbal and enterprise; mobile_pro
        // has basic, proGimbal and pro; mobile_basic has basic, proGimbal and standard, because
        // pro is cleared first. robot and customracetour are not touched here and keep their
        // current values.
        basic = true;
        proGimbal = true;
        enterprise = true;
        File.WriteAllText(path + "/mobile_enterprise.json", json_config());
        enterprise = false;

        pro = true;
        File.WriteAllText(path + "/mobile_pro.json", json_config());
        pro = false;

        standard = true;
        File.WriteAllText(path + "/mobile_basic.json", json_config());

        basic = false;
        proGimbal = false;
        standard = false;

        // Desktop files: enterprise.json has enterprise alone and enterprisegimbal adds proGimbal.
        // enterpriserobot has robot alone, because enterprise is cleared just before it.
        enterprise = true;

        File.WriteAllText(path + "/enterprise.json", json_config());
        proGimbal = true;

        File.WriteAllText(path + "/enterprisegimbal.json", json_config());
        enterprise = false;
        proGimbal = false;

        robot = true;
        File.WriteAllText(path + "/enterpriserobot.json", json_config());
        robot = false;

        // standardgimbal adds proGimbal to standard. pro, progimbal and customracetour are written
        // with pro set, the last with customracetour instead of proGimbal.
        standard = true;
        File.WriteAllText(path + "/standard.json", json_config());
        proGimbal = true;

        File.WriteAllText(path + "/standardgimbal.json", json_config());
        proGimbal = false;
        standard = false;

        pro = true;
        File.WriteAllText(path + "/pro.json", json_config());
        proGimbal = true;

        File.WriteAllText(path + "/progimbal.json", json_config());
        proGimbal = false;

        customracetour = true;
        File.WriteAllText(path + "/customracetour.json", json_config());
        customracetour = false;
        pro = false;
    }

    /// <summary>
    /// "help" prefers gimbal over robot when both are set, and "mode" is written only for standard.
    /// </summary>
    public static string json_config()
    {
        ISFSObject root = new SFSObject();

        ISFSArray briefingArray = new SFSArray();

        if (standard)
        {
            root.PutUtfString("mode", "standard");
        }
        // presets is the inverse of basic and autoflight mirrors enterprise, so both keys appear
        // in every file.
        if (basic)
        {
            root.PutBool("presets", false);
        }
        else
        {
            root.PutBool("presets", true);
        }
        if (enterprise)
        {
            root.PutBool("autoflight", true);
        }
        else
        {
            root.PutBool("autoflight", false);
        }
        if (proGimbal)
        {
            root.PutUtfString("help", "gimbal");
        }
        else if (robot)
        {
            root.PutUtfString("help", "robot");
        }
        else
        {
            root.PutUtfString("help", "drone");
        }
        if (robot)
        {
            root.PutUtfString("startmode", "briefing");
        }
        else
        {
            root.PutUtfString("startmode", "briefing");
        }
        // Written with the same value for every tier.
        root.PutFloat("forcevectorscale", 0.2f);

        root.PutSFSObject("alerticons", AlertIconGroup());
        root.PutSFSObject("messages", MessageConfig());
        root.PutSFSObject("xrtrackers", XRTrackersGroup());
        // briefing always starts with map and ends with help. crewready is left out for standard
        // and shared for customracetour, so standard.json gets map, shared, help.
        root.PutSFSArray("briefing", briefingArray);
        briefingArray.AddSFSObject(Key("map"));

        if (!standard)
        {
            briefingArray.AddSFSObject(Key("crewready"));
        }
        if (!customracetour)
        {
            briefingArray.AddSFSObject(Key("shared"));
        }

        // HelpConfig runs again for the cockpit list, giving two separate help objects with the
        // same contents.
        briefingArray.AddSFSObject(HelpConfig());

        ISFSArray cockgroupsfsArray = new SFSArray();

        root.PutSFSArray("cockpit", cockgroupsfsArray);

        // In enterprise.json (only enterprise set), the cockpit groups come out as markers, left,
        // right, settings, buttons, jsonmenu, help, controls. standard.json drops markers and
        // jsonmenu, and enterpriserobot.json drops markers and right.
        if (!standard && !robot && !customracetour)
        {
            cockgroupsfsArray.AddSFSObject(MarkerConfig());
        }
        cockgroupsfsArray.AddSFSObject(ExtraConfigMini1());
        if (!robot && !customracetour)
        {
            cockgroupsfsArray.AddSFSObject(ControlsConfig());
        }
        cockgroupsfsArray.AddSFSObject(ControlsConfig2());
        cockgroupsfsArray.AddSFSObject(ButtonsConfig());
        if (!standard && !customracetour)
        {
            cockgroupsfsArray.AddSFSObject(JsonMenuConfig());
        }
        cockgroupsfsArray.AddSFSObject(HelpConfig());
        cockgroupsfsArray.AddSFSObject(Startup());
        // The logged string and the returned string come from separate ToJson calls on the same
        // finished tree.
        UnityEngine.Debug.Log("config " + root.ToJson());

        return root.ToJson();
    }

    /// <summary>
    /// visibleheight drops to 0 for gimbal tiers, while height stays 150.
    /// </summary>
    static ISFSObject MarkerConfig()
    {
        ISFSObject mission = Key("markers");

        mission.PutInt("height", 150);
        if (proGimbal)
        {
            mission.PutInt("visibleheight", 0);
        }
        else
        {
            mission.PutInt("visibleheight", 30);
        }
        return mission;

    }

    static ISFSObject MessageConfig()
    {
        ISFSObject objMagCongigarray = Key("messages");
        // Gimbal and robot tiers share the session/tilt pair; every other tier gets
        // takeoff/forward.
        if (proGimbal || robot)
        {
            objMagCongigarray.PutUtfString("startmessage", "session");
            objMagCongigarray.PutUtfString("inputvertical", "tilt");
        }
        else
        {
            objMagCongigarray.PutUtfString("startmessage", "takeoff");
            objMagCongigarray.PutUtfString("inputvertical", "forward");
        }
        return objMagCongigarray;
    }
    /// <summary>
    /// The group is keyed "controls" and is the last cockpit entry: leftstick is the inverse of
    /// basic, rightstick the inverse of proGimbal, xrcontroller follows robot, and xrhead is true
    /// in every tier. In mobile_enterprise, for example, both sticks are false.
    /// </summary>
    static ISFSObject Startup()
    {
        ISFSObject objStartUp = Key("controls");
        if (basic)
        {
            objStartUp.PutBool("leftstick", false);
        }
        else
        {
            objStartUp.PutBool("leftstick", true);
        }
        if (!proGimbal)
        {
            objStartUp.PutBool("rightstick", true);
        }
        else
        {
            objStartUp.PutBool("rightstick", false);
        }
        if (robot)
        {
            objStartUp.PutBool("xrcontroller", true);
            objStartUp.PutBool("xrhead", true);

        }
        else
        {
            objStartUp.PutBool("xrcontroller", false);
            objStartUp.PutBool("xrhead", true);
        }
        return objStartUp;
    }

    /// <summary>
    /// pc, mobile and vr all get the same value.
    /// </summary>
    static ISFSObject HelpConfig()
    {
        ISFSObject HelpGroup = Key("help");

        HelpGroup.PutUtfString("pc", "url");
        HelpGroup.PutUtfString("mobile", "url");
        HelpGroup.PutUtfString("vr", "url");
        return HelpGroup;
    }

    static ISFSObject JsonMenuConfig()
    {
        ISFSObject objJsonMenu = Key("jsonmenu");

        ISFSArray objJsonMenuArray = new SFSArray();

        objJsonMenuArray.AddSFSObject(JsonMenuElementConfig());

        objJsonMenu.PutSFSArray("elements", objJsonMenuArray);

        return objJsonMenu;

    }

    /// <summary>
    /// The only jsonmenu element: a zoom slider whose default of 3.5 sits halfway between min 1 and
    /// max 7.
    /// </summary>
    static ISFSObject JsonMenuElementConfig()
    {
        ISFSObject objZoomslider = Key("zoomslider");

        objZoomslider.PutDouble("min", 1);
        objZoomslider.PutDouble("max", 7);
        objZoomslider.PutDouble("default", 3.5);


        return objZoomslider;
    }


    /// <summary>
    /// Element order is fixed. standard.json gets cameratilt, camerazoom, changecontrol,
    /// mobilecamera, mobilecamerafovsetting, and mobile_basic, with basic also set, loses
    /// cameratilt as well.
    /// </summary>
    static ISFSObject ButtonsConfig()
    {
        ISFSObject obj_property_buttongroup = Key("buttons");

        ISFSArray obj_property_buttons_elements_array = new SFSArray();
        if (!standard)
        {
            obj_property_buttons_elements_array.AddSFSObject(Key("settings"));
        }
        if (!standard)
        {
            obj_property_buttons_elements_array.AddSFSObject(Key("takeoffland"));
        }
        if (!basic)
        {
            obj_property_buttons_elements_array.AddSFSObject(Key("cameratilt"));
        }
        obj_property_buttons_elements_array.AddSFSObject(Key("camerazoom"));
        if (!standard && !customracetour)
        {
            obj_property_buttons_elements_array.AddSFSObject(Key("fpvcockpit"));
        }
        obj_property_buttons_elements_array.AddSFSObject(Key("changecontrol"));
        if (!customracetour)
        {
            obj_property_buttons_elements_array.AddSFSObject(Key("mobilecamera"));
            obj_property_buttons_elements_array.AddSFSObject(Key("mobilecamerafovsetting"));
        }

        obj_property_buttongroup.PutSFSArray("elements", obj_property_buttons_elements_array);
        return obj_property_buttongroup;
    }

    /// <summary>
    /// The "left" group lists compass, altitude and speed whatever the flags.
    /// </summary>
    static ISFSObject ExtraConfigMini1()
    {
        ISFSObject object1 = new SFSObject();
        object1.PutUtfString("key", "left");
        ISFSArray Arr13 = new SFSArray();
        Arr13.AddSFSObject(Key("compass"));
        Arr13.AddSFSObject(Key("altitude"));
        Arr13.AddSFSObject(Key("speed"));
        object1.PutSFSArray("elements", Arr13);

        return object1;
    }
    /// <summary>
    /// refpoint and scan need enterprise without gimbal. enterprise.json gets refpoint, photo,
    /// multiphoto, video, scan, photopreview, while enterprisegimbal drops refpoint and scan.
    /// </summary>
    static ISFSObject ControlsConfig()
    {
        ISFSObject object1 = new SFSObject();
        object1.PutUtfString("key", "right");
        ISFSArray Arr13 = new SFSArray();
        if (enterprise && !proGimbal)
        {
            Arr13.AddSFSObject(Key("refpoint"));
        }
        Arr13.AddSFSObject(Key("photo"));

        if (!standard)
        {
            Arr13.AddSFSObject(Key("multiphoto"));
        }
        Arr13.AddSFSObject(Key("video"));
        if (enterprise && !proGimbal)
        {
            Arr13.AddSFSObject(Key("scan"));
        }
        Arr13.AddSFSObject(Key("photopreview"));
        object1.PutSFSArray("elements", Arr13);

        return object1;
    }
    /// <summary>
    /// Unlike the "right" group, this "settings" group is added for every tier, robot and
    /// customracetour included. mission needs enterprise, and photopreview is left out for robot
    /// and customracetour.
    /// </summary>
    static ISFSObject ControlsConfig2()
    {

        ISFSObject object1 = new SFSObject();
        object1.PutUtfString("key", "settings");
        ISFSArray Arr13 = new SFSArray();
        Arr13.AddSFSObject(ButtonSettingsElementEnterprise());
        if (enterprise)
        {
            Arr13.AddSFSObject(ButtonSettingsElementMission());
        }
        if (!robot && !customracetour)
        {
            Arr13.AddSFSObject(Key("photopreview"));
        }
        object1.PutSFSArray("elements", Arr13);

        return object1;
    }

    /// <summary>
    /// The four mission types are listed in this fixed order whenever the mission entry is built.
    /// </summary>
    static ISFSObject ButtonSettingsElementMission()
    {
        ISFSObject obj_property_buttons_elements_element_missiongroup = Key("mission");

        ISFSArray PhotoMissionPanelgroup = new SFSArray();
        {
            PhotoMissionPanelgroup.AddSFSObject(Key("circle"));
        }
        {
            PhotoMissionPanelgroup.AddSFSObject(Key("panorama"));
        }
        {
            PhotoMissionPanelgroup.AddSFSObject(Key("waypiont"));
        }
        {
            PhotoMissionPanelgroup.AddSFSObject(Key("area"));
        }
        obj_property_buttons_elements_element_missiongroup.PutSFSArray("elements", PhotoMissionPanelgroup);

        return obj_property_buttons_elements_element_missiongroup;
    }
    /// <summary>
    /// Holds the general group first, followed by the enterprise group only when enterprise is set.
    /// </summary>
    static ISFSObject ButtonSettingsElementEnterprise()
    {
        ISFSObject obj_property_buttons_elements_element_missiongroup_enterprise = Key("settings");

        ISFSArray obj_property_buttons_elements_element_missiongroup_enterprise_Arr = new SFSArray();
        obj_property_buttons_elements_element_missiongroup_enterprise.PutSFSArray("elements", obj_property_buttons_elements_element_missiongroup_enterprise_Arr);

        obj_property_buttons_elements_element_missiongroup_enterprise_Arr.AddSFSObject(ButtonSettingsElementGroupsGeneral());
        if (enterprise)
        {
            obj_property_buttons_elements_element_missiongroup_enterprise_Arr.AddSFSObject(ButtonSettingsElementGroups_enterprise());
        }
        return obj_property_buttons_elements_element_missiongroup_enterprise;
    }
    /// <summary>
    /// videofocus is dropped when either customracetour or basic is set, so every mobile file loses
    /// it, while videostream depends only on standard.
    /// </summary>
    static ISFSObject ButtonSettingsElementGroupsGeneral()
    {
        ISFSObject obj_property_buttons_elements_element_missiongroup_enterprise_general = Key("general");
        ISFSArray obj_property_buttons_elements_element_missiongroup_enterprise_general_Arr = new SFSArray();
        obj_property_buttons_elements_element_missiongroup_enterprise_general.PutSFSArray("elements", obj_property_buttons_elements_element_missiongroup_enterprise_general_Arr);
        obj_property_buttons_elements_element_missiongroup_enterprise_general_Arr.AddSFSObject(Key("pushtotalk"));
        if (!standard)
        {
            obj_property_buttons_elements_element_missiongroup_enterprise_general_Arr.AddSFSObject(Key("videostream"));
        }
        if (!customracetour && !basic)
        {
            obj_property_buttons_elements_element_missiongroup_enterprise_general_Arr.AddSFSObject(Key("videofocus"));
        }
        obj_property_buttons_elements_element_missiongroup_enterprise_general_Arr.AddSFSObject(CaptureConfig());
        obj_property_buttons_elements_element_missiongroup_enterprise_general_Arr.AddSFSObject(Key("vibration"));

        return obj_property_buttons_elements_element_missiongroup_enterprise_general;
    }
    /// <summary>
    /// The entry is keyed "videovolume": volume is 100 with gimbal and 0 otherwise.
    /// </summary>
    static ISFSObject CaptureConfig()
    {
        ISFSObject objCaptureConfig = Key("videovolume");
        if (proGimbal)
        {
            objCaptureConfig.PutInt("volume", 100);
        }
        else
        {
            objCaptureConfig.PutInt("volume", 0);
        }
        return objCaptureConfig;
    }
    /// <summary>
    /// Thirteen enterprise settings in fixed order; only photofrequency carries extra values.
    /// </summary>
    static ISFSObject ButtonSettingsElementGroups_enterprise()
    {
        ISFSObject obj_enterprise = Key("enterprise");

        ISFSArray enterprise_Arr = new SFSArray();

        enterprise_Arr.AddSFSObject(Key("waypoint_speed"));

        enterprise_Arr.AddSFSObject(Key("angular_rate"));
        enterprise_Arr.AddSFSObject(ButtonSettingsElementGroups_enterprise_photofrequency());

        enterprise_Arr.AddSFSObject(Key("waypointphoto_distance"));
        enterprise_Arr.AddSFSObject(Key("autoimagestart"));
        enterprise_Arr.AddSFSObject(Key("panorama"));
        enterprise_Arr.AddSFSObject(Key("cameralighting"));
        enterprise_Arr.AddSFSObject(Key("camerascandirection"));
        enterprise_Arr.AddSFSObject(Key("returnhomealtitude"));
        enterprise_Arr.AddSFSObject(Key("hovertime"));
        enterprise_Arr.AddSFSObject(Key("returnhometime"));
        enterprise_Arr.AddSFSObject(Key("imagecategory"));
        enterprise_Arr.AddSFSObject(Key("boundaries"));
        obj_enterprise.PutSFSArray("elements", enterprise_Arr);

        return obj_enterprise;
    }
    /// <summary>
    /// Only the two format minima, 1 and 10, are written.
    /// </summary>
    static ISFSObject ButtonSettingsElementGroups_enterprise_photofrequency()
    {
        ISFSObject obj_photofrequency = Key("photofrequency");

        obj_photofrequency.PutInt("format0min", 1);
        obj_photofrequency.PutInt("format1min", 10);

        return obj_photofrequency;
    }
    
    /// <summary>
    /// Gimbal tiers get only gps, battery, network and admin. Other tiers add compass first and
    /// collision, signal and weather after network, plus disk and sdcard unless customracetour is
    /// set; admin is always last.
    /// </summary>
    static ISFSObject AlertIconGroup()
    {

        ISFSObject obj_alerticongroup = Key("alerticons");


        ISFSArray obj_alerticongroupiconsArr = new SFSArray();
        if (!proGimbal)
        {
            obj_alerticongroupiconsArr.AddSFSObject(Key("compass"));

        }
        obj_alerticongroupiconsArr.AddSFSObject(Key("gps"));
        obj_alerticongroupiconsArr.AddSFSObject(Key("battery"));
        obj_alerticongroupiconsArr.AddSFSObject(Key("network"));

        if (!proGimbal)
        {
            obj_alerticongroupiconsArr.AddSFSObject(Key("collision"));
            obj_alerticongroupiconsArr.AddSFSObject(Key("signal"));
            obj_alerticongroupiconsArr.AddSFSObject(Key("weather"));
            if (!customracetour)
            {
                obj_alerticongroupiconsArr.AddSFSObject(Key("disk"));
                obj_alerticongroupiconsArr.AddSFSObject(Key("sdcard"));
            }
        }
        obj_alerticongroupiconsArr.AddSFSObject(Key("admin"));

        obj_alerticongroup.PutSFSArray("elements", obj_alerticongroupiconsArr);


        return obj_alerticongroup;
    }

    /// <summary>
    /// All twelve tracker flags are written as false in every tier.
    /// </summary>
    static ISFSObject XRTrackersGroup()
    {
        ISFSObject objxrtrackers = Key("xrtrackers");

        objxrtrackers.PutBool("leftelbow", false);
        objxrtrackers.PutBool("rightelbow", false);
        objxrtrackers.PutBool("leftfoot", false);
        objxrtrackers.PutBool("rightfoot", false);
        objxrtrackers.PutBool("leftshoulder", false);
        objxrtrackers.PutBool("rightshoulder", false);
        objxrtrackers.PutBool("leftknee", false);
        objxrtrackers.PutBool("rightknee", false);
        objxrtrackers.PutBool("waist", false);
        objxrtrackers.PutBool("chest", false);
        objxrtrackers.PutBool("camera", false);
        objxrtrackers.PutBool("keyboard", false);

        return objxrtrackers;
    }

}
