/*
 * Shows both seats' pointers on a canvas and broadcasts this player's own mouse. Update eases each
 * seat pointer toward a target position, draws the local pointer at the raw mouse, and for a
 * seated player in a room sends the mouse as screen fractions every 0.1 seconds. Incoming "mouse"
 * messages (SpawnUIMouseIcon) and "crosshair2d" messages (UpdateCrosshair) set those targets and
 * show or hide the pointers. Start and OnDestroy pair the event subscriptions, and the system
 * cursor is kept hidden.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class MouseIcons : MonoBehaviour
{
    
    public RectTransform controlsRect;

    public RectTransform leftPointer;
    public RectTransform rightPointer;
    [SerializeField] private RectTransform localMousePointer;
    
    /// <summary>
    /// Seconds gathered since the last mouse send; a send happens once they reach _sendRate.
    /// </summary>
    private float _timeToSend = 0f;
    private float _sendRate = 0.1f;
    [SerializeField] private Sprite mouseIcon;
    [SerializeField] private Sprite crosshair;
    
    /// <summary>
    /// Target positions the pointers ease toward, until the first message for that seat arrives.
    /// </summary>
    private Vector2 UImousePosLeft = new Vector2(-100, -100);
    private Vector2 UImousePosRight = new Vector2(-100, -100);
    /// <summary>
    /// Makes sure the local pointer is tinted only once, on the first frame in a room for a
    /// right-seat player.
    /// </summary>
    private bool mouseCursorActivated;

    /// <summary>
    /// Hooks both network handlers and the drag event and hides the system cursor; OnDestroy
    /// removes the same three handlers.
    /// </summary>
    void Start()
    {
        SmartfoxManager.instance.onMouse += SpawnUIMouseIcon;
        SmartfoxManager.instance.onCrosshair2d += UpdateCrosshair;
        UnityEngine.Cursor.visible = false;
        VRDraggable.DraggingChanged += ActivatePointerPanel;
    }

    private void OnDestroy()
    {
        SmartfoxManager.instance.onMouse -= SpawnUIMouseIcon;
        SmartfoxManager.instance.onCrosshair2d -= UpdateCrosshair;
        VRDraggable.DraggingChanged -= ActivatePointerPanel;
    }

    /// <summary>
    /// While dragging, the left seat's pointer becomes fully transparent and the right seat's keeps
    /// its green tint; after dragging the left pointer returns to opaque white. Only the release
    /// branch checks the pointers for null.
    /// </summary>
    public void ActivatePointerPanel(bool value)
    {
        if (value == true)
        {
            if(GameManager.iAmLeft) {
                leftPointer.GetComponent<Image>().color = new UnityEngine.Color(1, 1, 1, 0);
            } else {
                rightPointer.GetComponent<Image>().color = new UnityEngine.Color(0.2980184f,0.9433962f,0.2269491f, 1);
            }
        }
        else
        {
            if(GameManager.iAmLeft) {
                if(leftPointer != null)
                    leftPointer.GetComponent<Image>().color = new UnityEngine.Color(1, 1, 1, 1);
            } else {
                if(rightPointer != null)
                    rightPointer.GetComponent<Image>().color = new UnityEngine.Color(0.2980184f,0.9433962f,0.2269491f, 1);
            }
                
        }
    }

    void Update()
    {
        // Moves a fifth of the remaining distance each frame, so the speed depends on frame rate;
        // e.g. 100 units away gives 80 left after one frame.
        leftPointer.anchoredPosition = Vector2.Lerp(leftPointer.anchoredPosition, UImousePosLeft,0.2f);
        rightPointer.anchoredPosition = Vector2.Lerp(rightPointer.anchoredPosition, UImousePosRight,0.2f);
        // The local pointer follows the raw mouse pixels with no easing.
        localMousePointer.anchoredPosition = new Vector2(Input.mousePosition.x,Input.mousePosition.y);
        
        // Observers see the pointers but never send their own.
        if (GameManager.isObserver)
        {
            return;
        }

        if (SmartfoxManager.instance.myRoom != null)
        {
            if (!GameManager.iAmLeft && !mouseCursorActivated)
            {
                mouseCursorActivated = true;
                localMousePointer.GetComponent<Image>().color = new Color(0.2980184f,0.9433962f,0.2269491f,1);
            }
            // With deltaTime near 0.016, about seven frames pass before the 0.1 threshold, so
            // roughly ten sends a second.
            _timeToSend += Time.deltaTime;
            if ( _timeToSend < _sendRate)
            {
                return;
            }

            _timeToSend = 0;
            
            ISFSObject msg = new SFSObject();

            // Dividing by screen size makes the position independent of resolution; e.g. x = 960
            // on a 1920-wide screen sends 0.5.
            msg.PutFloat("x",Input.mousePosition.x / Screen.width);
            msg.PutFloat("y",Input.mousePosition.y / Screen.height);
            msg.PutInt("isLeft", (GameManager.iAmLeft)?1:0);
            SmartfoxManager.instance.sendCommand("mouse", msg);
            // While the right stick aims the gamepad cursor, that cursor is this seat's 2D
            // crosshair, sent in the video screen's space that UpdateCrosshair reads, where a
            // cockpit has that screen.
            if (!RalveLixInputManager.leftStickMovementEnable && CockpitController.instance != null)
            {
                Vector2 crosshair = CockpitController.instance.videoScreen.InverseTransformPoint(GamePadCursor.CursorPosition);
                SendUpdateCrosshair(crosshair.x, crosshair.y);
            }
        }
    }

    /// <summary>
    /// Sends the crosshair as a public message to the room, and only while the client is in one.
    /// </summary>
    void SendUpdateCrosshair(float xPos, float yPos)
    {
        if (SmartfoxManager.instance.myRoom != null)
        {
            ISFSObject msg = new SFSObject();

            msg.PutFloat("x", xPos);
            msg.PutFloat("y", yPos);
            msg.PutInt("isLeft", (GameManager.iAmLeft) ? 1 : 0);
            SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.PublicMessageRequest("crosshair2d", msg));
        }
    }

    /// <summary>
    /// Converts a received crosshair point from the video screen's local space to a world point and
    /// makes it that seat's pointer target, with the crosshair sprite.
    /// </summary>
    public void UpdateCrosshair(ISFSObject msg)
    {
        if (CockpitController.instance != null)
        {
            Vector2 controlValue = Vector2.zero;
            controlValue.x = msg.GetFloat("x");
            controlValue.y = msg.GetFloat("y");


            var pos = (Vector2)CockpitController.instance.videoScreen.GetComponent<RectTransform>().TransformPoint(controlValue);

            if (msg.GetInt("isLeft") == 1)
            {
                UImousePosLeft = pos;
                // A y below -1900 hides that seat's pointer.
                if (controlValue.y < -1900)
                {
                    leftPointer.gameObject.SetActive(false);
                }
                else
                {
                    // When a hidden pointer comes back, it jumps straight to the target so it does
                    // not ease in from where it was hidden.
                    if (!leftPointer.gameObject.activeSelf)
                    {
                        leftPointer.gameObject.SetActive(true);
                        leftPointer.anchoredPosition = UImousePosLeft;
                    }
                }
                leftPointer.GetComponent<Image>().sprite = crosshair;
            }
            else
            {
                UImousePosRight = pos;
                if (controlValue.y < -1900)
                {
                    rightPointer.gameObject.SetActive(false);
                }
                else
                {
                    if (!rightPointer.gameObject.activeSelf)
                    {
                        rightPointer.gameObject.SetActive(true);
                        rightPointer.anchoredPosition = UImousePosRight;
                    }
                }
                rightPointer.GetComponent<Image>().sprite = crosshair;
            }


        }
    }

    /// <summary>
    /// In remote mode this hides both pointers and ignores the message. Otherwise it turns the
    /// fractions back into this screen's pixels and sets that seat's target.
    /// </summary>
    public void SpawnUIMouseIcon(ISFSObject msg)
    {

        if (GameManager.remoteMode)
        {
            leftPointer.gameObject.SetActive(false);
            rightPointer.gameObject.SetActive(false);
            return;

        }

        Vector2 controlValue = Vector2.zero;
        // e.g. 0.5 on a 1920-wide screen gives 960.
        controlValue.x = msg.GetFloat("x") * Screen.width;
        controlValue.y = msg.GetFloat("y") * Screen.height;

        var isLeft = (msg.GetInt("isLeft") == 1) ? true : false;

        if (isLeft) {
            UImousePosLeft = controlValue;
        } else {
            UImousePosRight = controlValue;
        }

        if (CockpitController.instance != null)
        {
            RectTransform screen = CockpitController.instance.videoScreen.GetComponent<RectTransform>();

            Vector2 localPoint = (Vector2)screen.InverseTransformPoint(controlValue);
            // A point over the cockpit's video screen hides that seat's pointer and a point
            // outside shows it; with no cockpit, visibility is left unchanged.
            if (screen.rect.Contains(localPoint))
            {
                if (isLeft)
                {
                    leftPointer.gameObject.SetActive(false);
                }
                else
                {
                    rightPointer.gameObject.SetActive(false);
                }
                return;
            }
            else
            {
                if (isLeft)
                {
                    leftPointer.gameObject.SetActive(true);
                }
                else
                {
                    rightPointer.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// The cursor is hidden again whenever the app regains focus or resumes, as well as in Start.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            UnityEngine.Cursor.visible = false;
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == false)
        {
            UnityEngine.Cursor.visible = false;
        }
    }

    
}
