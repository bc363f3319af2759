/*
 * Lets a player pick one mouse interaction mode from a slide-out row of toggle buttons, and
 * exposes the choice through static queries that other code can call without a reference. The mode
 * is one shared static int, so every instance and every caller sees the same value. Start must run
 * first: it builds the button array indexed by the mode constants, hides the buttons the
 * configuration does not allow, and wires each button to a handler that stores its mode and
 * repaints the toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class MouseFuntionSelection : MonoBehaviour
{
    /// <summary>
    /// Mode values double as indices into buttonArray, so they must stay unique and within 0 to 5.
    /// </summary>
    private const int Nothing = 0;
    private const int DrawLine = 1;
    private const int GotoLocation = 2;
    private const int AddMarker = 3;
    private const int PointAndRemovePart = 4;
    private const int VideoFocus = 5;

    public static bool isVideoFocusSettingEnable = false;

    [SerializeField] private Button MouseButton;
    [SerializeField] private RectTransform buttonBase;
    [SerializeField] private ToggleButtonImage noneButton;
    [SerializeField] private ToggleButtonImage drawingButton;
    [SerializeField] private ToggleButtonImage locationButton;
    [SerializeField] private ToggleButtonImage addmarkerButton;
    [SerializeField] private ToggleButtonImage removeMarkerButton;
    [SerializeField] private ToggleButtonImage videoFocusButton;

    /// <summary>
    /// Static so the query methods below can read it. It outlives this component and is reset only
    /// in Start and by the None button.
    /// </summary>
    private static int selection = 0;
    private ToggleButtonImage[] buttonArray;
    private bool isOpen;

    public static bool isRemovingPart()
    {
        // True only while selection equals DrawLine (value 1).
        return selection == DrawLine;
    }

    public static bool isGotoLocationEnabled()
    {
        return selection == GotoLocation;
    }
    public static bool isAddNewMarkerEnabled()
    {
        return selection == AddMarker;
    }

    public static bool isPointAndRemovePartEnabled()
    {
        return selection == PointAndRemovePart;
    }
    public static bool isVideofocusEnabled()
    {
        return selection == VideoFocus;
    }

    void Start()
    {
        // Observers get no mode picker. The early return also skips the reset below, so the static
        // selection keeps whatever value it already holds.
        if (GameManager.playerType == CrewRole.OBSERVER || GameManager.playerType == CrewRole.PUBLIC_OBSERVER)
        {
            gameObject.SetActive(false);
            return;
        }
        selection = Nothing;

        // Size 6 matches the constants 0 to 5. UpdateSelectionButtons walks the whole array, so
        // every slot must be assigned before it runs.
        buttonArray = new ToggleButtonImage[6];
        buttonArray[Nothing] = noneButton;
        buttonArray[DrawLine] = drawingButton;
        buttonArray[GotoLocation] = locationButton;
        buttonArray[AddMarker] = addmarkerButton;
        buttonArray[PointAndRemovePart] = removeMarkerButton;
        buttonArray[VideoFocus] = videoFocusButton;

        // The video focus button starts hidden. Only the configuration scan below can show it.
        videoFocusButton.gameObject.SetActive(false);

        if (!ConfigLoader.bcxy)
        {
            locationButton.gameObject.SetActive(false);
            addmarkerButton.gameObject.SetActive(false);
            removeMarkerButton.gameObject.SetActive(false);
        }
        MouseButton.onClick.AddListener(OnMouseButtonClicked);
        noneButton.GetComponent<Button>().onClick.AddListener(OnNoneABuuttonClicked);
        drawingButton.GetComponent<Button>().onClick.AddListener(OnDrawButtonClicked);
        locationButton.GetComponent<Button>().onClick.AddListener(OnGotoLocationButtonClicked);
        addmarkerButton.GetComponent<Button>().onClick.AddListener(OnAddMarkerButtonClicked);
        removeMarkerButton.GetComponent<Button>().onClick.AddListener(OnRemoveMarkerButtonClicked);
        videoFocusButton.GetComponent<Button>().onClick.AddListener(OnVideoFocusButtonClicked);

        // Walks the config tree settings > general > elements and shows the video focus button if
        // any element has the key "videofocus". The element's value is never read, so the key
        // being present is enough.
        if (ConfigLoader.init && ConfigLoader.bcxy)
        {
            JSONObject fields = ConfigLoader.getConfig();
            for (int i = 0; i < fields.Count; i++)
            {
                if (fields[i]["key"].str == "settings")
                {
                    JSONObject data = fields[i]["elements"];
                    for (int j = 0; j < data.Count; j++)
                    {
                        if (data[j]["key"].str == "general")
                        {
                            JSONObject element = data[j]["elements"];
                            for (int k = 0; k < element.Count; k++)
                            {
                                if (element[k]["key"].str == "videofocus")
                                {
                                    videoFocusButton.gameObject.SetActive(true);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Paints the initial state: with selection 0, only the None toggle is on.
        UpdateSelectionButtons();

        // Starts collapsed at zero width and height 45. OnMouseButtonClicked tweens the width
        // between 0 and 250.
        buttonBase.sizeDelta = new Vector2(0,45);
    }

    private void OnMouseButtonClicked()
    {
        Debug.Log("mouse button clicked");
        // Each click flips isOpen, and the tween starts from the current sizeDelta. A click during
        // an animation therefore starts a new tween from wherever the bar has reached, for example
        // from width 120 back toward 0.
        isOpen = !isOpen;
        if (isOpen)
        {
            LeanTween.value(buttonBase.gameObject, buttonBase.sizeDelta,new Vector2(250,45), 0.5f).setOnUpdate((Vector2 x) =>
            {
                buttonBase.sizeDelta = x;
            });
        }

        else
            LeanTween.value(buttonBase.gameObject, buttonBase.sizeDelta, new Vector2(0, 45), 0.5f).setOnUpdate((Vector2 x) =>
            {
                buttonBase.sizeDelta = x;
            });

    }

    /// <summary>
    /// Turns on exactly the button whose index equals selection. For example, selection 3 turns on
    /// only the add-marker button and turns off the other five.
    /// </summary>
    void UpdateSelectionButtons()
    {
      for (int i = 0; i < buttonArray.Length; i++)
        {
            buttonArray[i].IsOn = selection == i;
        }
    }

    /// <summary>
    /// Each handler stores its mode and repaints. Picking the mode that is already selected leaves
    /// it selected rather than turning it off.
    /// </summary>
    private void OnNoneABuuttonClicked()
    {
        selection = Nothing;
        UpdateSelectionButtons();
    }
    private void OnDrawButtonClicked()
    {
            selection = DrawLine;
            UpdateSelectionButtons();
    }
    private void OnGotoLocationButtonClicked()
    {
            selection = GotoLocation;
            UpdateSelectionButtons();
    }
    private void OnAddMarkerButtonClicked()
    {
            selection = AddMarker;
            UpdateSelectionButtons();
    }
    private void OnRemoveMarkerButtonClicked()
    {
            selection = PointAndRemovePart;
            UpdateSelectionButtons();
    }
    private void OnVideoFocusButtonClicked()
    {
            selection = VideoFocus;
            UpdateSelectionButtons();
    }
}
