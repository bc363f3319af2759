using Sfs2X.Entities.Data;
using TMPro;
using UnityEngine;

public class CockpitTitleText : MonoBehaviour
{
    [SerializeField] TMP_Text titleText;
    // Start is called before the first frame update
    void Start()
    {
        // Replaces the serialized reference with the TMP_Text on this same object.
        titleText = GetComponent<TMP_Text>();
        Debug.Log("mission  " + Portrait.userTokenData.mission);
        titleText.text = Portrait.userTokenData.mission;
        // The subscription is conditional, and OnDestroy uses the same test so Lose always pairs
        // with Promise.
        if (Portrait.fromDashboard)
        {
            Blackboard.instance.Promise<UserCockpitData>(OnUserDataUpdate);
        }
    }
    void OnDestroy()
    {
        if (Portrait.fromDashboard)
        {
            Blackboard.instance.Lose<UserCockpitData>(OnUserDataUpdate);
        }
    }
    public void OnUserDataUpdate(BlackboardData data)
    {
        // Updates arriving outside the cockpit are ignored, and the title keeps its last value.
        if (GameStateManager.inCockpit)
        {
            titleText.text = ((UserCockpitData)data).mission;
        }
    }
}
