/// <summary>
/// The mission selected on the current map (GameManager.selectedMission): the first mission the
/// REST "Map" reply lists, with the time limit and objects of its downloaded json_link.
/// </summary>
public class MissionDisplayInfo
{
    public int missionId;
    public string missionName;
    public string missionDescription;
    // Seconds.
    public int missionTimeLimit;
    public JSONObject missionObjects;
}
