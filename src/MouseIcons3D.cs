/*
 * Eases left and right pointers toward targets set by crosshair messages and, every 0.1 seconds in
 * a room, updates this seat's own pointer. Both the "crosshair" and "crosshair2d" events feed the
 * same handler, which uses the received coordinates as the target directly. Start and OnDestroy
 * pair the subscriptions.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class MouseIcons3D : MonoBehaviour
{

    public RectTransform leftPointer;
    public RectTransform rightPointer;

    private float _timeToSend = 0f;
    
    
    private Vector2 UImousePosLeft = new Vector2(-100, -100);
    private Vector2 UImousePosRight = new Vector2(-100, -100);

    void Start()
    {
        // Both message types share one handler, so they are treated the same.
        SmartfoxManager.instance.onCrosshair += SpawnUIMouseIcon;
        SmartfoxManager.instance.onCrosshair2d += SpawnUIMouseIcon;
    }

    private void OnDestroy()
    {
        SmartfoxManager.instance.onCrosshair -= SpawnUIMouseIcon;
        SmartfoxManager.instance.onCrosshair2d -= SpawnUIMouseIcon;
    }

    void Update()
    {
        // Moves a fifth of the remaining distance per frame, the same easing as MouseIcons.
        leftPointer.anchoredPosition = Vector2.Lerp(leftPointer.anchoredPosition, UImousePosLeft,0.2f);
        rightPointer.anchoredPosition = Vector2.Lerp(rightPointer.anchoredPosition, UImousePosRight,0.2f);
        
        if (GameManager.isObserver)
        {
            return;
        }

        if (SmartfoxManager.instance.myRoom != null)
        {
            _timeToSend += Time.deltaTime;
            if ( _timeToSend < 0.1f)
            {
                return;
            }

            _timeToSend = 0;
            
            // Repeats the checks above, so it is always true when reached.
            if (!GameManager.isObserver && SmartfoxManager.instance.myRoom != null)
            {
                // The value is zero here, so each tick sets this seat's target to zero and the y
                // == 0 test hides its pointer.
                Vector2 data = Vector2.zero;

                if (GameManager.iAmLeft)
                {
                    UImousePosLeft = data;
                    if (data.y == 0)
                    {
                        leftPointer.gameObject.SetActive(false);
                    }
                    else
                    {
                        if (!leftPointer.gameObject.activeSelf)
                        {
                            leftPointer.gameObject.SetActive(true);
                        }
                    }
                }
                else
                {
                    UImousePosRight = data;
                    if (data.y == 0)
                    {
                        rightPointer.gameObject.SetActive(false);
                    }
                    else
                    {
                        if (!rightPointer.gameObject.activeSelf)
                        {
                            rightPointer.gameObject.SetActive(true);
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Sends the point as a public "crosshair" room message, with no room check.
    /// </summary>
    void SendUpdateCrosshair(float xPos, float yPos)
    {
        ISFSObject msg = new SFSObject();

        msg.PutFloat("x", xPos);
        msg.PutFloat("y", yPos);
        msg.PutInt("isLeft", (GameManager.iAmLeft) ? 1 : 0);
        SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.PublicMessageRequest("crosshair", msg));
    }

    /// <summary>
    /// Uses the received x and y as the pointer target with no conversion, and sets the pointer
    /// visible on every message not below the threshold.
    /// </summary>
    public void SpawnUIMouseIcon(ISFSObject msg)
    {
        Vector2 controlValue = Vector2.zero;
        controlValue.x = msg.GetFloat("x");
        controlValue.y = msg.GetFloat("y");

        if (msg.GetInt("isLeft") == 1)
        {
            UImousePosLeft = controlValue;
            // A y below -1900 hides that seat's pointer.
            if (controlValue.y < -1900)
            {
                leftPointer.gameObject.SetActive(false);
            }
            else
            {
                leftPointer.gameObject.SetActive(true);
            }
        }
        else
        {
            UImousePosRight = controlValue;
            if (controlValue.y < -1900)
            { 
                rightPointer.gameObject.SetActive(false);
            }
            else
            {
                rightPointer.gameObject.SetActive(true);
            }
        }
    }

}
