/*
 * Drives a three-step picker (location, then course, then mission) built from one JSON catalogue
 * that is fetched when the object is enabled. StartSimulator downloads the catalogue into json and
 * creates one location button per entry. NextButtonClicked first fills course buttons from the
 * chosen location, then fills mission buttons from the chosen course, and finally requests that
 * mission's simulator code. A successful reply is handed to MainMenu.StartSimulator, and its rid
 * is stored in leftCodeRID. BackButtonClicked steps one screen back, or returns to the main menu
 * from the location step. The three selected indices address both json and the button lists, so
 * they must stay within range of both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Core;
using System;

public class SimulatorMenu : MonoBehaviour
{

    public MainMenu mainMenu;


    /// <summary>
    /// Shown while a request runs; each failure path hides it again.
    /// </summary>
    public GameObject loadingObject;

    [SerializeField]
    private GameObject locationButtonPrefab;
    [SerializeField]
    private GameObject courseButtonPrefab;
    [SerializeField]
    private GameObject missionButtonPrefab;

    [SerializeField]
    private Sprite locationSpriteNormal;
    [SerializeField]
    private Sprite locationSpriteSelected;

    [SerializeField]
    private Sprite courseSpriteNormal;
    [SerializeField]
    private Sprite courseSpriteSelected;

    [SerializeField]
    private Sprite missionSpriteNormal;
    [SerializeField]
    private Sprite missionSpriteSelected;

    public Transform locationMenuTrans;
    public Transform courseMenuTrans;
    public Transform missionMenuTrans;

    /// <summary>
    /// status holds the visible step; Next and Back switch on it to choose which panels to swap.
    /// </summary>
    enum CURRREANTMENUSTATUS
    {
        Location,
        Course,
        Mission
    }

    /// <summary>
    /// Buttons are reused across visits: lists only grow, and course and mission entries beyond
    /// the new count are hidden.
    /// </summary>
    List<LocationButton> lbList = new List<LocationButton>(3);
    List<CourseButton> cbList = new List<CourseButton>(3);

    List<MissionButton> mbList = new List<MissionButton>();

    /// <summary>
    /// The catalogue from StartSimulator; NextButtonClicked reads locations, courses and missions
    /// from it by the selected indices.
    /// </summary>
    JSONObject json;

    /// <summary>
    /// The field defaults to Location, the first enum value.
    /// </summary>
    CURRREANTMENUSTATUS status;

    public int locationIndexSelected;
    /// <summary>
    /// Reset to 0 each time the course screen opens.
    /// </summary>
    public int coursIndexSelected;
    public int missionIndexSelected;

    /// <summary>
    /// Static so SimulatorCopilotCode can read it; it is set from info.rid of a successful
    /// SimulatorCode reply.
    /// </summary>
    public static string leftCodeRID;
    /// <summary>
    /// Static and read by SimulationManager as an Addressables key; it is set when leaving the
    /// location step.
    /// </summary>
    public static string locationResource;


    /// <summary>
    /// Prevents a second fetch, which would add a duplicate set of location buttons; a failed fetch
    /// leaves it false, so the next enable tries again.
    /// </summary>
    bool isDataLoaded = false;
    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnEnable()
    {
        // The location panel is shown on every enable, but status is not changed here.
        loadingObject.SetActive(false);

        locationMenuTrans.gameObject.SetActive(true);

        if (!isDataLoaded)
        {
            StartCoroutine(StartSimulator());
        }

    }

    public void BackButtonClicked()
    {
        switch (status)
        {
            case CURRREANTMENUSTATUS.Location:
                // From the first step, Back leaves the picker entirely.
                mainMenu.EnableMainmenu();
                break;
            case CURRREANTMENUSTATUS.Course:
                locationMenuTrans.gameObject.SetActive(true);
                courseMenuTrans.gameObject.SetActive(false);
                status = CURRREANTMENUSTATUS.Location;
                break;
            case CURRREANTMENUSTATUS.Mission:
                courseMenuTrans.gameObject.SetActive(true);
                missionMenuTrans.gameObject.SetActive(false);
                status = CURRREANTMENUSTATUS.Course;
                break;

        }

    }

    public void NextButtonClicked()
    {
        switch (status)
        {
            case CURRREANTMENUSTATUS.Location:
                // Example: if an earlier location produced 3 course buttons and this one has 2
                // courses, the loop relabels buttons 0 and 1, and the following line hides button
                // 2.
                JSONObject locationData = json["info"][locationIndexSelected];
                // Taken from the location currently selected, and overwritten each time Next is
                // pressed on this step.
                locationResource = json["info"][locationIndexSelected]["locationResource"].str;
                for (int i = 0; i < locationData["courses"].Count; i++)
                {
                    // Returns the existing button at index i or creates one, so buttons are
                    // relabelled rather than recreated.
                    CourseButton tempcb = CreateCourseButton(i);
                    tempcb.courseNameText.text = locationData["courses"][i]["courseName"].str;

                }
                for (int i = 0; i < cbList.Count; i++) cbList[i].gameObject.SetActive(i < locationData["courses"].Count);

                locationMenuTrans.gameObject.SetActive(false);
                courseMenuTrans.gameObject.SetActive(true);

                status = CURRREANTMENUSTATUS.Course;

                coursIndexSelected = 0;
                // Highlights the first course to match the index reset; this needs cbList to
                // contain at least one button.
                cbList[coursIndexSelected].buttonImage.sprite = courseSpriteSelected;
                break;
            case CURRREANTMENUSTATUS.Course:

                // Uses locationIndexSelected from the previous step, which Back does not reset.
                JSONObject courseData = json["info"][locationIndexSelected]["courses"][coursIndexSelected];

                for (int i = 0; i < courseData["missions"].Count; i++)
                {
                    MissionButton tempmb = CreateMissionButton(i);
                    tempmb.missionNameText.text = courseData["missions"][i]["missionName"].str;


                }
                // Hides reused mission buttons beyond the new mission count, the same way as for
                // courses.
                for (int i = 0; i < mbList.Count; i++) mbList[i].gameObject.SetActive(i < courseData["missions"].Count);

                missionMenuTrans.gameObject.SetActive(true);
                courseMenuTrans.gameObject.SetActive(false);
                locationMenuTrans.gameObject.SetActive(false);

                status = CURRREANTMENUSTATUS.Mission;

                missionIndexSelected = 0;
                // Needs at least one mission button; index 0 is highlighted to match the reset
                // index.
                mbList[missionIndexSelected].buttonImage.sprite = missionSpriteSelected;

                break;
            case CURRREANTMENUSTATUS.Mission:

                JSONObject missionData = json["info"][locationIndexSelected]["courses"][coursIndexSelected]["missions"][missionIndexSelected];

                // JSONObject numbers are floats, so the cast truncates any fractional part.
                int mId = (int)missionData["missionId"].n;
                int rId = (int)missionData["roomDBId"].n;
                SelectMission(mId, rId);
                // GetSimulatorCode hides this again and restores the mission panel if the request
                // or its result fails.
                loadingObject.SetActive(true);


                missionMenuTrans.gameObject.SetActive(false);

                break;

        }

    }

    IEnumerator StartSimulator()
    {

        loadingObject.SetActive(true);

        // Appends the current local time in yyyy-MM-dd_HH-mm-ss form, so successive requests use
        // different URLs.
        UnityWebRequest www = UnityWebRequest.Get(GameManager.GetApiUrl("StartSimulator", "&t=" + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss")));
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log("Error");
            loadingObject.SetActive(false);

        }
        else
        {
            json = new JSONObject(www.downloadHandler.text);

            // Only status 1 builds the menu; any other value just hides the loading indicator.
            int result = (int)json["status"].n;
            Debug.Log("result " + result);

            if (result == 1)
            {


                // An empty info list creates no buttons, yet isDataLoaded is still set below.
                if (json["info"].Count > 0)
                {
                    for (int i = 0; i < json["info"].Count; i++)
                    {

                        JSONObject data = json["info"][i];

                        LocationButton tempButton = Instantiate(locationButtonPrefab, locationMenuTrans).GetComponent<LocationButton>();
                        tempButton.locationText.text = data["locationName"].str;
                        tempButton.cityandStateText.text = data["locationCity"].str + " , " + data["locationState"].str;
                        lbList.Add(tempButton);
                        // A per-iteration copy; capturing the loop variable i directly would give
                        // every listener its final value, json["info"].Count.
                        int index = i;
                        tempButton.GetComponent<Button>().onClick.AddListener(() => LocationButtonClicked(index));

                    }

                    status = CURRREANTMENUSTATUS.Location;
                    // Matches locationIndexSelected, whose default is 0.
                    lbList[0].buttonImage.sprite = locationSpriteSelected;
                }

                loadingObject.SetActive(false);
                this.isDataLoaded = true;
            }
            else
            {
                loadingObject.SetActive(false);
            }

        }

        www.Dispose();
    }

    private void LocationButtonClicked(int n)
    {
        Debug.Log("location selected " + n);
        // Resets the previous button's sprite before moving the highlight; this relies on the old
        // index still being valid in lbList.
        lbList[locationIndexSelected].buttonImage.sprite = locationSpriteNormal;
        locationIndexSelected = n;
        lbList[locationIndexSelected].buttonImage.sprite = locationSpriteSelected;
    }

    private void CourseButtonClicked(int n)
    {
        Debug.Log("Course Selected " + n);

        // Same pattern as for locations: un-highlight the old course, then highlight course n.
        cbList[coursIndexSelected].buttonImage.sprite = courseSpriteNormal;
        coursIndexSelected = n;
        cbList[coursIndexSelected].buttonImage.sprite = courseSpriteSelected;
    }

    private void MissionButtonClicked(int n)
    {
        Debug.Log("Mission Selected " + n);
        mbList[missionIndexSelected].buttonImage.sprite = missionSpriteNormal;
        missionIndexSelected = n;
        mbList[missionIndexSelected].buttonImage.sprite = missionSpriteSelected;
    }

    CourseButton CreateCourseButton(int n)
    {
        // Buttons are appended in index order, so a new button's n always equals its position in
        // the list. Example: with Count 2, n 2 creates a third button whose listener reports 2.
        if (n < cbList.Count)
        {
            return cbList[n];

        }
        else
        {
            GameObject tempobj = Instantiate(courseButtonPrefab, courseMenuTrans);
            CourseButton tempButton = tempobj.GetComponent<CourseButton>();
            // The listener is attached only on creation, and reused buttons keep the index they
            // were created with.
            tempobj.GetComponent<Button>().onClick.AddListener(() => CourseButtonClicked(n));
            cbList.Add(tempButton);
            return tempButton;
        }
    }

    MissionButton CreateMissionButton(int n)
    {
        // Same reuse rule as CreateCourseButton, applied to mission buttons.
        if (n < mbList.Count)
            return mbList[n];
        else
        {
            GameObject tempobj = Instantiate(missionButtonPrefab, missionMenuTrans);
            MissionButton tempButton = tempobj.GetComponent<MissionButton>();
            tempobj.GetComponent<Button>().onClick.AddListener(() => MissionButtonClicked(n));
            mbList.Add(tempButton);

            return tempButton;
        }

    }

    private void SelectMission(int missionId, int roomId)
    {
        Debug.Log("mission Start " + missionId + "  " + roomId);
        // Runs as a coroutine, so the click returns before the reply arrives.
        StartCoroutine(GetSimulatorCode(missionId, roomId));


    }

    IEnumerator GetSimulatorCode(int mId, int rId)
    {
        // Example: mId 5 and rId 12 give the argument "5&roomDBId=12&szone=1".
        string simUrl=GameManager.GetApiUrl("SimulatorCode", mId + "&roomDBId=" + rId + "&szone=1");

        Debug.Log(" simulator url : "+simUrl);
        UnityWebRequest www = UnityWebRequest.Get(simUrl);
        // Waits one frame before sending the request.
        yield return null;
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log("Error");
            // Restores the mission panel that NextButtonClicked hid, so another mission can be
            // picked.
            missionMenuTrans.gameObject.SetActive(true);
            loadingObject.SetActive(false);

        }
        else
        {
            // A local variable that shadows the catalogue field, so the catalogue is left intact.
            var json = new JSONObject(www.downloadHandler.text);
            int dat = (int)json["result"].n;
            Debug.Log("result " + dat);
            Debug.Log("data text " + www.downloadHandler.text);

            if (dat == 1)
            {

                mainMenu.StartSimulator(json);
                // This is assigned after mainMenu.StartSimulator returns, so code run inside that
                // call still sees the previous value.
                leftCodeRID = json["info"]["rid"].str;

            }
            else
            {
                Debug.Log("Simulator code not loaded");

                missionMenuTrans.gameObject.SetActive(true);
                loadingObject.SetActive(false);
            }

        }
        // Reached on every path, so the request is always disposed.
        www.Dispose();
    }
}
