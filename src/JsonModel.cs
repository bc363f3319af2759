/*
 * Plain data holder for one mission's name, description, id, a flag and two JSON payloads.
 */
using UnityEngine;
using UnityEngine.UI;

public class JsonModel
{
    public JSONObject missionGeoDetails;
    public string Name;
    public string Description;
    public int Id;
    public int touristOrBlindMission;
    public JSONObject missionDetails;
}
