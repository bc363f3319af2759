/*
 * Switches the minimap between normal and double scale and picks the button sprite from the size
 * and whether the button is selected. A local toggle is sent to the other clients as a
 * "changeMapSize" message with a "bs" flag; a received message is only applied. After every change
 * it raises OnMapSizeChange so the map can rescale its icons.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapSizeController : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField]
    Transform mapTransform;
    [SerializeField]
    Image buttonImage;
    [SerializeField]
    Sprite imageOn;
    [SerializeField]
    Sprite imageOff;
    [SerializeField]
    Sprite imageOnSelected;
    [SerializeField]
    Sprite imageOffSelected;

    bool mapSizeIsBig;
    bool mouseHover;
    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.onChangeMapSize += onGetMapSize;
        // When the site is already ignited at Start, the button and input toggle are never hooked
        // up, but remote size changes still apply.
        if ( !GameStateManager.iSSiteIgnited )
        {
            gameObject.GetComponent<Button>().onClick.AddListener(OnMapMaximize);
            RalveLixInputManager.OnMapSizeToggle += OnMapMaximize;
        }
    }

    private void OnDestroy()
    {
        SmartfoxManager.onChangeMapSize -= onGetMapSize;
        if (!GameStateManager.iSSiteIgnited)
        {
            RalveLixInputManager.OnMapSizeToggle -= OnMapMaximize;
        }
    }

    public void onGetMapSize(Sfs2X.Entities.Data.ISFSObject _sFSObject)
    {
        // The received flag is absolute, so applying the same message twice gives the same result.
        mapSizeIsBig = _sFSObject.GetInt("bs") == 1;
        ChangeMapSize();

    }

    void ChangeMapSize()
    {
        if (mapSizeIsBig)
        {
            // The big map is 0.586 scale against 0.293 normally, and the button shrinks from 3 to
            // 1.5.
            mapTransform.localScale = 0.293f * Vector3.one*2;
            buttonImage.transform.localScale = 1.5f*Vector3.one;
            
        }
        else
        {
            mapTransform.localScale = 0.293f * Vector3.one;
            buttonImage.transform.localScale = 3 * Vector3.one;
        }

        if (mouseHover)
        {
            ChangeSprtesSelected();
        }
        else
        {
            ChangeSprites();
        }

        // Raised after the sprites are set, on local and remote changes alike.
        OnMapSizeChange(mapSizeIsBig);
    }

    public void OnMapMaximize()
    {
        mapSizeIsBig = !mapSizeIsBig;
        ChangeMapSize();

        // Sends the new absolute state only after applying it locally.
        var sendObj = new Sfs2X.Entities.Data.SFSObject();
        sendObj.PutInt("bs", mapSizeIsBig ? 1 : 0);
        SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.PublicMessageRequest("changeMapSize", sendObj));
    }

    void ChangeSprites()
    {
        if (mapSizeIsBig)
        {
            buttonImage.sprite = imageOff;
        }
        else
        {
            buttonImage.sprite = imageOn;
        }
    }

    void ChangeSprtesSelected()
    {
        if (mapSizeIsBig)
        {
            buttonImage.sprite = imageOffSelected;
        }
        else
        {
            buttonImage.sprite = imageOnSelected;
        }
    }

    /// <summary>
    /// The mouseHover flag follows UI selection through ISelectHandler and IDeselectHandler, not
    /// pointer hover.
    /// </summary>
    public void OnDeselect(BaseEventData eventData)
    {
        mouseHover = false;
        ChangeSprites();
    }

    public void OnSelect(BaseEventData eventData)
    {
        mouseHover = true;
        ChangeSprtesSelected();
    }

    public static event Action<bool> OnMapSizeChange = delegate { };
}
