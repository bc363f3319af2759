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
        Debug.Log("mission  " + GameManager.selectedMission.missionName);
        titleText.text = GameManager.selectedMission.missionName;
        // The subscription is conditional, and OnDestroy uses the same test so Unsubscribe always
        // pairs with Subscribe.
        if (GameManager.fromDashboard)
        {
            EventBus.Instance.Subscribe<MissionSelectedEvent>(OnUserDataUpdate);
        }
    }
    void OnDestroy()
    {
        if (GameManager.fromDashboard)
        {
            EventBus.Instance.Unsubscribe<MissionSelectedEvent>(OnUserDataUpdate);
        }
    }
    public void OnUserDataUpdate(IEvent data)
    {
        // Updates arriving outside the cockpit are ignored, and the title keeps its last value.
        if (HapticsManager.isInsideCockpit)
        {
            titleText.text = ((MissionSelectedEvent)data).missionName;
        }
    }
}
