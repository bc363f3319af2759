/*
 * Shares mouse pointers over the video panel between the two seats. Locally, Update places this
 * seat's pointer at the mouse while it is over the panel and, at most every 0.1 s, broadcasts its
 * position as "spointer", normalised to the panel's half size. Incoming "spointer" messages are
 * scaled back to this panel's size and stored as targets for the left or right remote pointer.
 * Remote pointers glide toward their targets and hide after a second without updates. The listener
 * is added in Start and removed in OnDestroy.
 */
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;


public class ScreenPointers : MonoBehaviour
{
    private Transform mainDrone;

    private Transform localDrone;

    public RectTransform leftPointer;
    public RectTransform rightPointer;

    public RectTransform leftPointerLocal;

    public RectTransform rightPointerLocal;
    float lastTimeSent;
    float leftPointerTime;
    float rightPointerTime;

    /// <summary>
    /// Starting targets used before any message arrives.
    /// </summary>
    private Vector2 leftPosition = new Vector2(-100, -100);
    private Vector2 rightPosition = new Vector2(-100, -100);

    private void Start()
    {
        mainDrone = GameStateManager.instace.mainDrone;


        Network.MessageDispatcher.Instance.AddMessageListener("spointer", MouseMovementChanged);

        // Only the local pointer for this seat's side is activated here.
        if (GameManager.seatSide == Side.LEFT)
        {
            leftPointerLocal.gameObject.SetActive(true);
        }
        else if (GameManager.seatSide == Side.RIGHT)
        {
            rightPointerLocal.gameObject.SetActive(true);
        }

    }

    private void OnDestroy()
    {
        Network.MessageDispatcher.Instance.RemoveMessageListener("spointer", MouseMovementChanged);
    }

    /// <summary>
    /// Coordinates arrive in the range -1 to 1 relative to the panel centre; multiplying by half
    /// the width and height turns them into anchored positions, so x 0.5 on a panel 1000 wide lands
    /// at 250.
    /// </summary>
    void MouseMovementChanged(BaseEvent evt)
    {
        User user = (User)evt.Params["sender"];
        SFSObject data = (SFSObject)evt.Params["data"];

        var x = SmartfoxManager.GetFloat(data, "x") * (VideoScreenRect.Instance.panel.rect.width * 0.5f);
        var y = SmartfoxManager.GetFloat(data, "y") * (VideoScreenRect.Instance.panel.rect.height * 0.5f);

        var isLeft = data.GetInt("isLeft");

        // Any isLeft value other than 1 drives the right pointer.
        if (isLeft == 1)
        {
            leftPosition = new Vector2(x, y);
            leftPointerTime = Time.time;
        }
        else
        {
            rightPosition = new Vector2(x, y);
            rightPointerTime = Time.time;
        }
    }

    Vector2 localMousePosition = Vector2.zero;
    private void Update()
    {
        // A pointer stays visible only while its last update is at most one second old.
        if ((Time.time - leftPointerTime) > 1.0f)
        {
            leftPointer.gameObject.SetActive(false);
        }
        else
        {
            leftPointer.gameObject.SetActive(true);
            // Moving 20 percent of the remaining distance each frame smooths the jumps between
            // network updates, which come at most about ten times per second.
            leftPointer.anchoredPosition = Vector2.Lerp(leftPointer.anchoredPosition, leftPosition, 0.2f);
        }

        if ((Time.time - rightPointerTime) > 1.0f)
        {
            rightPointer.gameObject.SetActive(false);
        }
        else
        {
            rightPointer.gameObject.SetActive(true);
            rightPointer.anchoredPosition = Vector2.Lerp(rightPointer.anchoredPosition, rightPosition, 0.2f);
        }

        // Remote pointers still update in VR mode; only the local mouse pointer and sending are
        // skipped.
        if (GameManager.isVRMode) return;

        if (VideoScreenRect.Instance == null) return;
        localMousePosition = VideoScreenRect.Instance.panel.InverseTransformPoint(Input.mousePosition);

        if (VideoScreenRect.Instance.panel.rect.Contains(localMousePosition))
        {
            if (GameManager.seatSide == Side.LEFT)
            {
                leftPointerLocal.anchoredPosition = localMousePosition;
            }
            else if (GameManager.seatSide == Side.RIGHT)
            {
                rightPointerLocal.anchoredPosition = localMousePosition;
            }

            // Sending is throttled to one message per 0.1 seconds while the mouse is over the
            // panel.
            if (Time.time - lastTimeSent > 0.1f)
            {
                lastTimeSent = Time.time;

                // Dividing by half the panel size maps edge to edge onto -1 to 1, e.g. x 200 on a
                // panel 800 wide becomes 0.5, so receivers with other panel sizes can map it back.
                float normalisedX = localMousePosition.x / (VideoScreenRect.Instance.panel.rect.width * 0.5f);
                float normalisedY = localMousePosition.y / (VideoScreenRect.Instance.panel.rect.height * 0.5f);


                ISFSObject data = new SFSObject();
                data.PutDouble("x", normalisedX);
                data.PutDouble("y", normalisedY);
                data.PutInt("isLeft", GameManager.iAmLeft ? 1 : 0);

                Network.MessageDispatcher.Instance.SendPublicMessageWithData("spointer", data);
            }
        }
        else
        {
            // The local pointer is moved far outside the panel to x 2000 rather than deactivated.
            if (GameManager.seatSide == Side.LEFT)
            {
                leftPointerLocal.anchoredPosition = new Vector2(2000, 0);
            }
            else if (GameManager.seatSide == Side.RIGHT)
            {
                rightPointerLocal.anchoredPosition = new Vector2(2000, 0);
            }
        }
    }
}
