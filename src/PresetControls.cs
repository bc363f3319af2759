using System.Collections;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Loads up to three pilot control presets for the selected mission and broadcasts the chosen one
/// to the room.
/// </summary>
public class PresetControls : MonoBehaviour
{
    /// <summary>
    /// Null until the web request succeeds; selecting a preset before then only updates the
    /// highlight and sends nothing.
    /// </summary>
    JSONObject preset;

    [SerializeField] RectTransform p1Rect;
    [SerializeField] RectTransform p2Rect;
    [SerializeField] RectTransform p3Rect;
    [SerializeField] Sprite presetNormal;
    [SerializeField] Sprite presetSelected;

    int selectedPresetId = 0;

    /// <summary>
    /// Disabling in Awake when presets are off means Start never runs, so no events are subscribed
    /// and no request is made.
    /// </summary>
    private void Awake()
    {
        gameObject.SetActive(ConfigLoader.presetsEnable);
    }

    void Start()
    {
        // Every subscription here is removed in OnDestroy; keep the two lists in step to avoid
        // callbacks into a destroyed object.
        SmartfoxManager.instance.onPresetChange += OnPresetChanged;
        RalveLixInputManager.onChangePreset += onLeftControllerTriggerButtonPressed;
        
        // The mission id is appended to the shared API parameters, so GameManager.selectedMission
        // must be set before this object starts.
        StartCoroutine(GetMisstion(GameManager.GetApiUrl("Presets", GameManager.apiParameters + "&missionId=" + GameManager.selectedMission.missionId.ToString())));
        p1Rect.GetComponent<Button>().onClick.AddListener(OnPreset1Clicked);
        p2Rect.GetComponent<Button>().onClick.AddListener(OnPreset2Clicked);
        p3Rect.GetComponent<Button>().onClick.AddListener(OnPreset3Clicked);
    }

    private void OnDestroy()
    {
        SmartfoxManager.instance.onPresetChange -= OnPresetChanged;
        RalveLixInputManager.onChangePreset -= onLeftControllerTriggerButtonPressed;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            OnPreset1Clicked();
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            OnPreset2Clicked();
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            OnPreset3Clicked();
        }
    }

    /// <summary>
    /// On failure the preset stays null and nothing is retried.
    /// </summary>
    IEnumerator GetMisstion(string uri)
    {
       var request = UnityWebRequest.Get(uri);
        yield return request.SendWebRequest();

        Debug.Log("mission " + uri);

        if (request.result == UnityWebRequest.Result.Success)
        {

            var fd = new JSONObject(request.downloadHandler.text, -2, false, false);

            preset = fd;

            // Only the master applies and broadcasts preset 0 once data arrives; other clients
            // wait for the room update.
            if (GameManager.iAmLeft)
            {
                OnPresetSelected(0);
            }
        }
    }

    /// <summary>
    /// Cycles 0 -&gt; 1 -&gt; 2 -&gt; 0. Unlike the click handlers, this path has no observer check
    /// and plays no sound.
    /// </summary>
    void onLeftControllerTriggerButtonPressed()
    {
        selectedPresetId++;
        if (selectedPresetId > 2)
        {
            selectedPresetId = 0;
        }
        OnPresetSelected(selectedPresetId);
    }

    public void OnPreset1Clicked()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        SoundManager.instance.PlayButtonClick();
        OnPresetSelected(0);
    }
    public void OnPreset2Clicked()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        SoundManager.instance.PlayButtonClick();
        OnPresetSelected(1);
    }
    public void OnPreset3Clicked()
    {
        if (GameManager.isObserver)
        {
            return;
        }
        SoundManager.instance.PlayButtonClick();
        OnPresetSelected(2);
    }
    /// <summary>
    /// Index must be 0, 1 or 2; the highlight ignores other values, but the preset lookup below
    /// would still use the index.
    /// </summary>
    private void OnPresetSelected(int index)
    {
        selectedPresetId = index;
        p1Rect.GetComponent<Image>().sprite = presetNormal;
        p2Rect.GetComponent<Image>().sprite = presetNormal;
        p3Rect.GetComponent<Image>().sprite = presetNormal;

        switch (selectedPresetId)
        {
            case 0:
                p1Rect.GetComponent<Image>().sprite = presetSelected;
                break;
            case 1:
                p2Rect.GetComponent<Image>().sprite = presetSelected;
                break;
            case 2:
                p3Rect.GetComponent<Image>().sprite = presetSelected;
                break;
        }
        // The room receives the index as well so every client can highlight the same preset in
        // OnPresetChanged.
        if (preset != null)
        {
            ISFSObject req = new SFSObject();
            req.PutUtfString("pilot_preset_name", preset["info"][index]["pilot_preset_name"].str);
            req.PutInt("left_right_speed", (int)preset["info"][index]["left_right_speed"].n);
            req.PutInt("up_down_speed", (int)preset["info"][index]["up_down_speed"].n);
            req.PutInt("forward_backward_speed", (int)preset["info"][index]["forward_backward_speed"].n);
            req.PutInt("minimum_threshold", (int)preset["info"][index]["minimum_threshold"].n);
            req.PutInt("rotation_speed", (int)preset["info"][index]["rotation_speed"].n);
            req.PutInt("drone_max_speeds", (int)preset["info"][index]["drone_max_speeds"].n);
            req.PutInt("dead_zones", (int)preset["info"][index]["dead_zones"].n);
            req.PutInt("index", index);
            SmartfoxManager.instance.sendCommand("preset_change", req);
            Debug.Log("preset_change");
        }
    }

    /// <summary>
    /// Applies the highlight from a room update only; it does not touch selectedPresetId, so the
    /// controller cycle continues from the local value.
    /// </summary>
    public void OnPresetChanged(ISFSObject data)
    {
        int index = data.GetInt("index");
        p1Rect.GetComponent<Image>().sprite = presetNormal;
        p2Rect.GetComponent<Image>().sprite = presetNormal;
        p3Rect.GetComponent<Image>().sprite = presetNormal;
        if (index == 0)
        {
            p1Rect.GetComponent<Image>().sprite = presetSelected;
        }
        else if (index == 1)
        {
            p2Rect.GetComponent<Image>().sprite = presetSelected;
        }
        else if (index == 2)
        {
            p3Rect.GetComponent<Image>().sprite = presetSelected;
        }
    }
}
