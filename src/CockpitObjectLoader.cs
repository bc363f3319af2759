/*
 * Builds the cockpit UI. Awake instantiates optional panels chosen by game mode and player role
 * flags, looks up the menu room-variable handler and reports the screen load. Load then walks the
 * "cockpit" config sections and fills the left and right panels, the enterprise marker panels and
 * the fixed button set. Left-panel "dynamic" entries become ButtonItems backed by entries in the
 * shared Menu.menuSFSO "items" array. Clicking one writes its state into that array and sends the
 * room variables through the handler found in Awake, so Awake must run before any such click.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using JsonUI;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

public class CockpitObjectLoader : MonoBehaviour
{
    [SerializeField]
    private ButtonItem buttonPrefab;

    [SerializeField]
    private Transform leftParent;

    [SerializeField]
    private Transform rightParent;

    [SerializeField]
    private GameObject compassPrefab;

    [SerializeField]
    private GameObject speedPrefab;

    [SerializeField]
    private GameObject altitudePrefab;

    [SerializeField]
    private GameObject referencePointPrefab;

    [SerializeField]
    private GameObject scanButtonPrefab;

    [SerializeField]
    private GameObject photoButtonPrefab;

    [SerializeField]
    private GameObject videoButtonPrefab;

    [SerializeField]
    private GameObject imagePreviewPrefab;

    [SerializeField]
    private GameObject publicObserverSeat;

    [SerializeField]
    private Transform root;

    [SerializeField]
    private Transform rootGlobal;

    [SerializeField]
    private GameObject placeListObject;

    [SerializeField]
    private GameObject audienceResponce;

    [SerializeField]
    private GameObject arMarkerListPrefab;

    [SerializeField]
    private GameObject userListPrefab;

    [SerializeField]
    private GameObject ObserverCrewPrefab;

    [SerializeField]
    private GameObject EnterpriseRightPanelPrefab;

    [SerializeField]
    private GameObject EnterpriseRightPanel3DPrefab;

    [Header("Racing")]
    [SerializeField]
    private GameObject racingPrefab;

    [SerializeField]
    private GameObject weaponSelectionPrefab;

    [SerializeField]
    private GameObject RacePositionPrefab;

    [SerializeField]
    private GameObject RaceEndResultPrefab;

    [Header("Enterprize")]
    [SerializeField]
    private GameObject autoFlightPrefab;

    [SerializeField]
    private GameObject EnterprizeMiniPanelPrefab;


    /// <summary>
    /// Guards Load so repeated calls do not instantiate duplicate UI.
    /// </summary>
    private bool loaded = false;

    private Network.MenuRoomVariableHandler _smartfoxManager;
    /// <summary>
    /// Set by a "multiphoto" entry and passed to the photo button through OnObserverTakePhotoEvent.
    /// </summary>
    bool _isMultiOn;
    PhotoButton _photoButton;

    [SerializeField]
    GameObject settingsButton, takeofflandButton, cameratiltButton, camerazoomButton, fpvcockpitButton, changecontrolButton, mobilecameraButton , mobilecamerafovsettingButton;
    /// <summary>
    /// Static, so it is shared by every loader and stays true once a "cameratilt" entry has been
    /// seen; nothing here clears it.
    /// </summary>
    public static bool isTiltEnabled;
    private void Awake()
    {
        if (publicObserverSeat != null && !GameManager.isAssetCache && GameManager.isObserver)
        {
            // The true argument keeps the seat's world position rather than its local offset under
            // this object.
            Instantiate(publicObserverSeat, transform, true);
        }

        if (GameStateManager.gameMode == "3")
        {
            Instantiate(placeListObject, root);
            Instantiate(audienceResponce, root);
        }

        if (!GameManager.isOpenUserListRequire && GameStateManager.gameMode == "1")
        {
            Instantiate(userListPrefab, root);
        }

        if (ObserverCrewPrefab != null)
        {
            // The crew panel needs an assigned prefab and either a crew member in the public
            // observer role or the observer crew host.
            if ((GameManager.isCrewMember && GameManager.playerType == CrewRole.PUBLIC_OBSERVER) || GameManager.isObserverCrewHost)
            {
                Instantiate(ObserverCrewPrefab, root, true);
            }
        }

        if (GameStateManager.IsMission)
        {
            Instantiate(racingPrefab, root);
            Instantiate(weaponSelectionPrefab, root);
            Instantiate(RacePositionPrefab, root);
            Instantiate(RaceEndResultPrefab, root);
        }

        // Stored for UpdateSFSData, which pushes button state changes through this handler.
        _smartfoxManager = (Network.MenuRoomVariableHandler)Network.RoomVariableRouter.Instance.GetHandler<Network.MenuRoomVariableHandler>();

        var payload = new Dictionary<string, object>();
        // Reports the cockpit screen load to analytics with an empty payload.
        GameAnalyticsHelper.screenLoad("cockpit", payload);
    }

    public void Load()
    {
        if (loaded)
            return;

        loaded = true;
        // Sections are matched by their "key" field. Unknown keys are skipped, and a section that
        // appears twice is processed twice.
        for (int j = 0; j < ConfigLoader.configData["cockpit"].Count; j++)
        {
            if (ConfigLoader.configData["cockpit"][j]["key"].str == "left")
            {
                AddLeftElements(ConfigLoader.configData["cockpit"][j]["elements"]);
            }
            else if (ConfigLoader.configData["cockpit"][j]["key"].str == "right")
            {
                AddRightElements(ConfigLoader.configData["cockpit"][j]["elements"]);
            }
            else if (ConfigLoader.configData["cockpit"][j]["key"].str == "markers")
            {
                if (ConfigLoader.bIsEnterpriseMode)
                {
                    // The marker limits are overwritten only when "height" is present, and then
                    // "visibleheight" is read as well. In enterprise mode both panels are created
                    // either way.
                    if (ConfigLoader.configData["cockpit"][j].HasField("height"))
                    {
                        GameManager.maxMarkerCount = (int)ConfigLoader.configData["cockpit"][j]["height"].n;
                        GameManager.menuListViewCount = (int)ConfigLoader.configData["cockpit"][j]["visibleheight"].n;
                    }
                    Instantiate(autoFlightPrefab, rootGlobal);
                    Instantiate(EnterprizeMiniPanelPrefab, root);
                }
            }
            else if (ConfigLoader.configData["cockpit"][j]["key"].str == "buttons")
            {
                AddButtonElements(ConfigLoader.configData["cockpit"][j]["elements"]);
            }
        }
    }

    private void AddButtonElements(JSONObject jSONArray)
    {
        for (int j = 0; j < jSONArray.Count; j++)
        {
            // Inside this switch, continue and break both move on to the next entry. Buttons are
            // only ever activated here, never hidden, and unknown keys do nothing.
            switch (jSONArray[j]["key"].str)
            {
                // These two keys never activate a button.
                case "mobilecamera":
                    continue;
                case "mobilecamerafovsetting":
                    continue;
                case "settings":
                    // Observers never get the settings button, even when it is configured.
                    if (GameManager.isObserver)
                        continue;
                    settingsButton.SetActive(true);
                    break;
                case "takeoffland":
                    takeofflandButton.SetActive(true);
                    break;
                case "cameratilt":
                    cameratiltButton.SetActive(true);
                    isTiltEnabled = true;
                    break;
                case "camerazoom":
                    camerazoomButton.SetActive(true);
                    break;
                case "fpvcockpit":
                    // Skipped in asset-cache mode or when no fpv button is assigned.
                    if (GameManager.isAssetCache || fpvcockpitButton == null)
                        continue;
                    fpvcockpitButton.SetActive(true);
                    break;
                case "changecontrol":
                    changecontrolButton.SetActive(true);
                    break;

            }
        }
    }

    private void AddRightElements(JSONObject jSONArray)
    {
        for (int j = 0; j < jSONArray.Count; j++)
        {
            JSONObject iData = jSONArray[j];
            // "photo" and "multiphoto" may come in either order. For [photo, multiphoto],
            // OnObserverTakePhotoEvent is called with false and then true. For [multiphoto,
            // photo], it is called once with true at creation.
            if (iData["key"].str == "photo")
            {
                _photoButton = Instantiate(photoButtonPrefab, rightParent).GetComponent<PhotoButton>();
                _photoButton.OnObserverTakePhotoEvent(_isMultiOn);
            }
            else if (iData["key"].str == "multiphoto")
            {
                _isMultiOn = true;
                if (_photoButton != null)
                {
                    _photoButton.OnObserverTakePhotoEvent(_isMultiOn);
                }
            }
            else
            {
                GameObject objectToInstantiate = GetGameObject(iData["key"].str);
                if (objectToInstantiate != null)
                {
                    Instantiate(objectToInstantiate, rightParent);
                }
            }
        }
        // The right panel is activated only after all its children are added.
        rightParent.gameObject.SetActive(true);
    }

    private void AddLeftElements(JSONObject jSONArray)
    {
        for (int j = 0; j < jSONArray.Count; j++)
        {
            JSONObject iData = jSONArray[j];
            // A "dynamic" entry names no prefab; its "subkey" selects menu items from the room
            // data instead.
            if (iData["key"].str == "dynamic")
            {
                DynamicCheck(iData["subkey"].str, leftParent);
            }
            else
            {
                GameObject objectToInstantiate = GetGameObject(iData["key"].str);
                if (objectToInstantiate != null)
                {
                    Instantiate(objectToInstantiate, leftParent);
                }
            }
        }
    }

    /// <summary>
    /// Creates a button for each menu item whose id equals key and whose type is "button". If
    /// several items share the id, several buttons are made.
    /// </summary>
    private void DynamicCheck(string key, Transform parent)
    {
        ISFSArray itemList = Menu.menuSFSO.GetSFSArray("items");
        for (int j = 0; j < itemList.Count; j++)
        {
            ISFSObject item = itemList.GetSFSObject(j);
            string id = item.GetUtfString("id");
            string itemType = item.GetUtfString("type");
            if (id == key && itemType == "button")
            {
                CreateItem(id, item, parent);
            }
        }
    }

    private void CreateItem(string id, ISFSObject item, Transform parent)
    {
        ButtonItem btnInstance = Instantiate(buttonPrefab, parent);
        btnInstance.type = MenuItemType.Button;
        btnInstance.key = id;
        string text = item.GetUtfString("text");
        btnInstance.Load(text);
        // Clicks go to UpdateSFSData, which uses the key set above to find the item again.
        btnInstance.Clicked += UpdateSFSData;
    }

    private void UpdateSFSData(MenuItem item)
    {

        ISFSObject sfsItem = getSFSItem(item.key);
        // The state is "Clicked" while the button is clicked and an empty string otherwise.
        string state = ((ButtonItem)item).isClicked ? "Clicked" : "";

        // Changes the shared menu object in place before sending, so the room variable carries the
        // new state.
        sfsItem.PutUtfString("state", state);
        _smartfoxManager.SendRoomVariable();
    }

    /// <summary>
    /// Searches the items in order and stops at the first one whose "id" equals id.
    /// </summary>
    private ISFSObject getSFSItem(string id)
    {
        ISFSArray itemList = Menu.menuSFSO.GetSFSArray("items");
        ISFSObject item = null;

        for (int i = 0; i < itemList.Count; i++)
        {
            item = itemList.GetSFSObject(i);
            if (item.GetUtfString("id") == id)
            {
                break;
            }
        }
        return item;
    }

    /// <summary>
    /// Maps a config key to its prefab. Unknown keys return null, and callers skip them.
    /// </summary>
    private GameObject GetGameObject(string key)
    {
        switch (key)
        {
            case "compass":
                return compassPrefab;
            case "speed":
                return speedPrefab;
            case "altitude":
                return altitudePrefab;
            case "refpoint":
                return referencePointPrefab;
            case "scan":
                return scanButtonPrefab;
            case "video":
                return videoButtonPrefab;
            case "photopreview":
                return imagePreviewPrefab;
            default:
                return null;
        }
    }
}
