/*
 * Runs an audience poll panel that is driven by server events. A local start or a server start
 * shows a countdown timer and hides the play button and the result percentages. Server ticks
 * rewrite the timer. Once the remaining seconds reach 1 or less, the timer gives way to the play
 * button. Update then waits GameManager.miniDelayTime seconds before revealing the percentages,
 * which arrive separately through OnAnswerPercents.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;

public class AudienceResponce : MonoBehaviour
{
    [SerializeField]
    private GameObject audiencePercent;
    [SerializeField]
    private GameObject timerObject;
    [SerializeField]
    private Text timerText;
    [SerializeField]
    private Text[] percentText;
    [SerializeField]
    private GameObject playButton;

    [SerializeField]
    AudioClip answerReceiveClip;

    float countDown = 0;
    float waitTime;
    bool startWait = false;

    // Start is called before the first frame update
    void Start()
    {
        // Subscribed here and removed in OnDestroy, so a destroyed panel stops receiving server
        // callbacks.
        SmartfoxManager.instance.ontourcocktimer += OnCountdownTick;
        SmartfoxManager.instance.onfilterEvent += OnAnswerPercents;
        SmartfoxManager.instance.onAudienceStart += ShowCountdown;
    }

    private void OnDestroy()
    {
        SmartfoxManager.instance.ontourcocktimer -= OnCountdownTick;
        SmartfoxManager.instance.onfilterEvent -= OnAnswerPercents;
        SmartfoxManager.instance.onAudienceStart -= ShowCountdown;
    }

    public void OnStartAudience()
    {
        // Does nothing once the mission is completed or while in the flight scene, so no request
        // is sent.
        if (GameStateManager.instace.isMissionCompleted || GameManager.isFlightScene)
            return;

        // Notifies the server first, then shows the countdown locally without waiting for
        // onAudienceStart.
        SmartfoxManager.instance.SendAudience_feedback(GameManager.GS_room_Id, -1);
        ShowCountdown();
    }

    public void ShowCountdown()
    {
        timerObject.SetActive(true);
        countDown = GameManager.audienceTimeCountDown;
        timerText.text = ((int)countDown).ToString();
        playButton.SetActive(false);
        audiencePercent.SetActive(false);

        Debug.Log("start count down" + countDown);
    }

    public void OnAnswerPercents(ISFSObject response)
    {
        for (int i = 0; i < percentText.Length; i++)
        {
            // The key is the 1-based option index as a string, so percentText[0] reads "1" and
            // percentText[2] reads "3".
            double per = response.GetInt((i+1).ToString());
            percentText[i].text = per.ToString() + "%";
        }

        SoundManager.instance.PlayShot(answerReceiveClip);
    }

    public void OnCountdownTick(ISFSObject response)
    {
       countDown =  response.GetInt("seconds");
       timerText.text = ((int)countDown).ToString();

        // Fires at 1 or below, so a tick reporting 1 already hides the timer; startWait hands the
        // remaining delay to Update.
        if (countDown <= 1)
        {
            startWait = true;
            waitTime = GameManager.miniDelayTime;
            timerObject.SetActive(false);
            playButton.SetActive(true);
        }
    }

    private void Update()
    {
        if(startWait)
        {
            waitTime -= Time.deltaTime;

            // Counts down by frame time, so with miniDelayTime 2 the percentages appear about 2
            // seconds later, once, before the flag is cleared.
            if(waitTime <= 0)
            {
                startWait = false;
                audiencePercent.SetActive(true);
            }
        }
    }
}
