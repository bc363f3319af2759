/*
 * Keeps a zoom percentage from 0 to 100 and shares it. The slider, pinch, mouse wheel, ten-step
 * buttons, a gamepad button and reset all change zoomValue and update the slider, and most of them
 * then call SendCameraFOV, which sends a public zoom message and raises zoomUpdate. Incoming zoom
 * messages set the value and the slider. Observers get a non-interactive slider, and Update
 * ignores their pinch and wheel. The buttons are wired only for camera observers or outside AR in
 * game modes 1, 3 and 6.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

public class ZoomControl : MonoBehaviour
{

    #region VARIABLES

    /// <summary>
    /// Raised with the sent whole-percent value each time SendCameraFOV runs.
    /// </summary>
    public static System.Action<int> zoomUpdate;
    float timer = 3;
    [SerializeField] Slider zoomSlider = null;
    [SerializeField] Sprite ZoomInSprite = null;
    [SerializeField] Sprite ZoomInGamepadSprite = null;
    [SerializeField] Sprite ZoomOutSprite = null;
    [SerializeField] Sprite ZoomOutGamepadSprite = null;
    [SerializeField] Sprite ZoomResetSprite = null;
    [SerializeField] Sprite ZoomResetGamepadSprite = null;

    public GameObject zoomParent;
    public GameObject zoomInObject;
    public GameObject zoomOutObject;
    public GameObject resetObject;
    public Text zoomDisplayText;
    /// <summary>
    /// Set while the zoom-in button is selected and cleared on deselect, so the gamepad action
    /// button knows which step to apply; framePressedZoomOut does the same for zoom-out.
    /// </summary>
    private bool framePressedZoomIn;
    private bool framePressedZoomOut;
    private bool zoomInClicked;
    private bool isGamepad;

    public TMP_Text zoomText;
    private float zoomValue;
    /// <summary>
    /// 1 while the slider pointer is held down, else 0; sent as "s" with each zoom message.
    /// </summary>
    private int iSDragHold;
    #endregion//VARIABLES

    #region METHODS
    void Start()
    {
        if (GameManager.playerType == CrewRole.OBSERVER || GameManager.playerType == CrewRole.PUBLIC_OBSERVER)
			zoomSlider.interactable = false;
		
        // Outside this case zoomParent is left as it is; inside it but in another game mode the
        // zoom UI is hidden.
        if (GameManager.playerType == CrewRole.CAMERA_OBSERVER || !GameManager.isARMode)
		{
			if (GameStateManager.gameMode == "1" ||
				GameStateManager.gameMode == "3" ||
				GameStateManager.gameMode == "6")
			{
				zoomParent.SetActive (true);
				
				// A click applies one step at once; select and deselect only mark which button a
				// gamepad press should act on.
				EventTrigger triggerZoomIn = zoomInObject.AddComponent<EventTrigger> ();
				triggerZoomIn.triggers.Add (GetEventTrigger (EventTriggerType.PointerClick, OnRight));
				triggerZoomIn.triggers.Add (GetEventTrigger (EventTriggerType.Select, PointerDown));
				triggerZoomIn.triggers.Add (GetEventTrigger (EventTriggerType.Deselect, PointerUp));

				EventTrigger triggerZoomOut = zoomOutObject.AddComponent<EventTrigger> ();
				triggerZoomOut.triggers.Add (GetEventTrigger (EventTriggerType.PointerClick, OnZoomOutDown));
				triggerZoomOut.triggers.Add (GetEventTrigger (EventTriggerType.Select, ZoomOutBeginDrag));
				triggerZoomOut.triggers.Add (GetEventTrigger (EventTriggerType.Deselect, ZoomOutEndDrag));

				resetObject.GetComponent<Button> ().onClick.AddListener (OnZoomReset);
			
				RalveLixInputManager.StickModeToggled += OnToggleMovementEvent;
				RalveLixInputManager.ButtonOnePressed += OnAction1;
				// Applies the room's current value once, if there is one, through the same handler
				// that later changes use.
				var missionStepsProp = Network.MessageDispatcher.Instance.GetRoomVariable ("missionsteps");
				if (missionStepsProp != null)
				{
					OnFeautureHintsProps (missionStepsProp);
				}
				// The hint variable can change the zoom UI's visibility later.
				Network.MessageDispatcher.Instance.AddRoomVarListener ("feautures", OnFeautureHintsProps);
			}
			else
			{
				zoomParent.SetActive(false);
			}

        }

        // Registered for every role and mode, so remote zoom values move the slider even when the
        // buttons are hidden.
        Network.MessageDispatcher.Instance.AddMessageListener("zoom", OnZoomControl);
    }

	void OnDestroy()
    {
        // Unsubscribes under the same condition as Start subscribes.
        if (GameStateManager.gameMode == "1" ||
           GameStateManager.gameMode == "3" ||
           GameStateManager.gameMode == "6")
        {
			if(GameManager.playerType == CrewRole.CAMERA_OBSERVER || !GameManager.isARMode)
			{
                RalveLixInputManager.StickModeToggled -= OnToggleMovementEvent;
                RalveLixInputManager.ButtonOnePressed -= OnAction1;
                Network.MessageDispatcher.Instance.RemoveRoomVarListener("feautures", OnFeautureHintsProps);
            }
        }
        Network.MessageDispatcher.Instance.RemoveMessageListener("zoom", OnZoomControl);
    }

    /// <summary>
    /// A zoom field of 1 shows the buttons' parent and the slider; any other value hides both.
    /// </summary>
    void OnFeautureHintsProps(RoomVariable bVal)
	{
        int zoom = bVal.GetSFSObjectValue().GetInt("zoom");
        zoomParent.SetActive(zoom == 1);
        zoomSlider.gameObject.SetActive(zoom == 1);
    }

    #region EVENTS
    public void OnZoomControl(BaseEvent evt)
    {
        // The received value is an int, so the slider lands on whole percents.
        ISFSObject param = (ISFSObject)evt.Params["data"];
        zoomValue = param.GetInt("val");
        zoomSlider.value = zoomValue;
    }

    public void OnSliderValueChange(float val)
    {
        // Shown and sent as a whole percent, so 42.7 shows as 42; the fraction is kept for the next step.
        zoomValue = val;
        zoomText.text = ((int)zoomValue).ToString() + "%";
        // While the pointer is held, every change is sent at once with s=1; OnSliderPointerUp
        // sends the final value.
        if (iSDragHold == 1)
        {
            SendCameraFOV();
        }
    }

    public void OnSliderPointerUp()
    {
        // Cleared first so the closing message carries s=0.
        iSDragHold = 0;
        SendCameraFOV();
    }
    public void OnSliderPointerDown()
    {
        iSDragHold = 1;
    }

    public void SendCameraFOV()
    {
        ISFSObject obj = new SFSObject();
        obj.PutInt("val", (int)zoomValue);
        obj.PutInt("s", iSDragHold);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("zoom", obj);
        zoomUpdate((int)zoomValue);
    }
    #endregion

    /// <summary>
    /// Update function for zooming the camera
    /// </summary>
    void Update()
    {
        // While networkState is true, all local zoom input and the timer countdown are skipped.
        if (GameManager.networkState)
            return;

        if (zoomInClicked)
        {
            timer -= Time.deltaTime;
            if (timer < 0)
            {
                zoomInClicked = false;
            }
        }
        if (GameManager.playerType == CrewRole.OBSERVER || GameManager.playerType == CrewRole.PUBLIC_OBSERVER)
            return;

        // Pinch: diff is the old finger distance minus the new one, so spreading the fingers from
        // 200 to 220 pixels gives -20 and raises zoom by 2.
        if (Input.touchCount == 2)
        {
            Touch _touch_0 = Input.GetTouch(0);
            Touch _touch_1 = Input.GetTouch(1);

            Vector2 _t0_prevPos = _touch_0.position - _touch_0.deltaPosition;
            Vector2 _t1_prevPos = _touch_1.position - _touch_1.deltaPosition;

            float _prevMagnite = (_t0_prevPos - _t1_prevPos).magnitude;

            float _magnitude = (_touch_0.position - _touch_1.position).magnitude;

            float _diff = _prevMagnite - _magnitude;

            // Each frame with two touches sends a message, even when the fingers did not move.
            zoomValue = Mathf.Clamp(zoomValue - (_diff * 0.1f), 0, 100);
            zoomSlider.value = zoomValue;
            SendCameraFOV();
        }
        else
        {
			float scroll = Input.GetAxis("Mouse ScrollWheel");

			if (scroll > 0 || scroll < 0)
			{
                // Wheel steps scale by 5, so an axis value of 0.1 adds half a percent; the result
                // stays within 0..100.
                zoomValue = Mathf.Clamp(zoomValue + (scroll * 5), 0, 100);
                zoomSlider.value = zoomValue;
                SendCameraFOV();
            }
        }
    }

    /// <summary>
    /// Resets the camera zoom to its default
    /// </summary>
    public void OnZoomReset()
    {
        // 0 is the lowest zoom, the same floor that the pinch, wheel and zoom-out steps clamp to.
        zoomValue = 0.0f;
        zoomSlider.value = zoomValue;
        SendCameraFOV();
    }

    #region EVENTTRIGGER
    public void OnRight()
    {
        zoomValue += 10.0f;
        // Capped rather than wrapped: 95 becomes 100.
        if (zoomValue >= 100)
        {
            zoomValue = 100;
        }
        zoomSlider.value = zoomValue;
        SendCameraFOV();
    }

    private void PointerDown()
    {
		framePressedZoomIn = true;
    }

    private void PointerUp()
    {
		framePressedZoomIn = false;
    }

	public void OnZoomOutDown()
	{
		zoomValue -= 10.0f;
		// Floored at 0: 5 becomes 0.
		if (zoomValue <= 0)
		{
			zoomValue = 0;
		}
		zoomSlider.value = zoomValue;
		SendCameraFOV();
		Debug.Log("OnZoomOutUp");
	}

	private void ZoomOutBeginDrag()
	{
		framePressedZoomOut = true;
	}

	private void ZoomOutEndDrag()
	{
		framePressedZoomOut = false;
	}

	/// <summary>
	/// The gamepad action button repeats the click step of whichever zoom button is selected; if
	/// neither is, nothing happens.
	/// </summary>
	private void OnAction1()
    {
        if (framePressedZoomIn)
            OnRight();
        if (framePressedZoomOut)
            OnZoomOutDown();
    }

    void OnToggleMovementEvent()
	{
		// Gamepad sprites are used when left-stick movement is off.
		isGamepad = !RalveLixInputManager.leftStickMovementEnable;
		if (isGamepad)
		{
			zoomInObject.GetComponent<Image>().sprite = ZoomInGamepadSprite;
			zoomOutObject.GetComponent<Image>().sprite = ZoomOutGamepadSprite;
			resetObject.GetComponent<Image>().sprite = ZoomResetGamepadSprite;
		}
		else
		{
			zoomInObject.GetComponent<Image>().sprite = ZoomInSprite;
			zoomOutObject.GetComponent<Image>().sprite = ZoomOutSprite;
			resetObject.GetComponent<Image>().sprite = ZoomResetSprite;
		}
	}

    /// <summary>
    /// Wraps a parameterless action so it fits an EventTrigger entry, ignoring the event data.
    /// </summary>
    private EventTrigger.Entry GetEventTrigger(EventTriggerType eventTriggerType, UnityAction action)
	{
		EventTrigger.Entry entry = new EventTrigger.Entry { eventID = eventTriggerType };
		entry.callback.AddListener((eventData) => action());
		return entry;
	}
	#endregion//EVENTTRIGGER

	#endregion//METHODS
}
