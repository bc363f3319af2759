/*
 * Shows elapsed server time and remaining mission time as m:ss from SmartfoxManager timer updates.
 * It stores the seconds in the static serverTimer. For non-observers, it publishes M_MissionEnded
 * once the server value reaches zero or below.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeDisplay : MonoBehaviour
{
    [SerializeField] Text timeText;
    [SerializeField] Text missiontimeText;

    public static int serverTimer;

    private void Start()
    {
        SmartfoxManager.instance.onTimerUpdation += OnTimeUpdated;
    }

    private void OnDestroy()
    {
        SmartfoxManager.instance.onTimerUpdation -= OnTimeUpdated;
    }

    public void OnTimeUpdated(int seconds)
    {
        int minutes = seconds / 60;
        int secondsRest = seconds % 60;

        timeText.text = string.Format("{0:0}:{1:00}", minutes, secondsRest);

        serverTimer = seconds;
        // For example, a 600 second limit at 125 seconds shows 2:05 elapsed and 475 remaining,
        // displayed as 7:55.
        float missionTimer = GameManager.selectedMission.missionTimeLimit - serverTimer;
        minutes = (int)missionTimer / 60;
        secondsRest = (int)missionTimer % 60;
        missiontimeText.text = string.Format("{0:0}:{1:00}", minutes, secondsRest);
        if (!GameManager.isObserver && seconds <= 0)
        {
           EventBus.Instance.Publish<M_MissionEnded>(new M_MissionEnded());
        }
    }
}
