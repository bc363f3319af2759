/*
 * Drives the briefing screen: mission text, the header label, both pilots' names and avatars, and
 * whether the ready button and map appear, based on briefing config entries. Start registers
 * handlers for SmartFox pilot and plane updates, mission reactivation, a hide-ready broadcast and
 * an external ready input. OnDestroy removes those registered with SmartfoxManager and the input
 * manager. A ready click from the left seat sends the mission set request and a CrewReady command;
 * a reactivation event shows the button again. Next and simulator actions both restart the
 * cockpit.
 */
using System;
using RenderHeads.Media.AVProMovieCapture;
using Sfs2X;
using Sfs2X.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Sfs2X.Entities.Data;

public class MissionMenu : MonoBehaviour
{
    [SerializeField] Sprite[] avatarSprites; 
    [SerializeField]
    private Text headerText;
    [SerializeField]
    private TMP_Text leftPilotName;
    [SerializeField]
    private TMP_Text rightPilotName;
    [SerializeField]
    private Image LeftPilotImage;
    [SerializeField]
    private Image rightPilotImage;
    [SerializeField]
    private GameObject map;
    [SerializeField]
    private Text missionName;
    [SerializeField]
    private Text missionDes;
    
    /// <summary>
    /// Static, so its value outlives this component; set once pilot data has been shown.
    /// </summary>
    private static bool JoinFlightScreen;

    public GameObject readyButton;
    /// <summary>
    /// Blocks repeat ready sends until ReadyMsetUpdateEvent clears it.
    /// </summary>
    private bool isReadyOn;
    [Header("Common")] 
    [SerializeField] private Transform root;

    #region tourism
    [Header("Tourism")]
    [SerializeField] private GameObject placeListObject;
    #endregion
    private void Start()
    {
        Load();
        SmartfoxManager.instance.onSendNext += OnNextClick;
        SmartfoxManager.onAddPilot += OnPlayerDetailsUpdateLeftEvent;
        SmartfoxManager.onAddPlane +=OnPlayerDetailsUpdateRightEvent;
        SmartfoxManager.onReactivateMission += ReadyMsetUpdateEvent;
        BriefingEvents.hideReadyButtonEvent += HideReadyButton;
        RalveLixInputManager.missionReadyButtonEvent+= OnReadyClick;
        SetPilotData();
        // The first matching case sets the header, so a logo string wins over every mode; when
        // nothing matches, the label keeps its existing text.
        if (!String.IsNullOrEmpty(GameStateManager.logoStr))
        {
            headerText.text = GameStateManager.logoStr;
        }
        else if (GameStateManager.IsRvr)
        {
            headerText.text = "RVR";
        }

        else if (GameStateManager.gameMode == "3")
        {
            headerText.text = "TOUR";
        }
        else if (GameStateManager.gameMode == "1")
        {
            headerText.text = "FLIGHT";
        }
        else if (GameStateManager.IsBeThere)
        {
            headerText.text = "BE THERE";
        }
        else if (GameStateManager.IsRobot)
        {
            headerText.text = "ROBOT";
        }
        // Outside multiplayer the button can still appear but cannot be pressed.
        if (!GameManager.isMultiplayer)
        {
            readyButton.GetComponent<Button>().interactable = false;
        }
        // Ready and map start hidden; only a briefing entry whose key is crewready or map turns
        // them on, and any matching entry is enough.
        readyButton.SetActive(false);
        map.SetActive(false);
        for (int i = 0; i < ConfigLoader.configData["briefing"].Count; i++)
        {
            var config = ConfigLoader.configData["briefing"][i];
            if (config["key"].str == "crewready")
            {
                readyButton.SetActive(true);
            }

            if (config["key"].str == "map")
            {
                map.SetActive(true);
            }
        }
        // User type 3 hides the ready button whatever the config says; StartSimulator sets this
        // value.
        if(GameManager.userType==3)
            readyButton.SetActive(false);
        GameAnalyticsHelper.screenLoad("briefingRoom", null);
    }

    private void OnDestroy()
    {
        SmartfoxManager.instance.onSendNext -= OnNextClick;
        SmartfoxManager.onAddPilot -= OnPlayerDetailsUpdateLeftEvent;
        SmartfoxManager.onAddPlane -= OnPlayerDetailsUpdateRightEvent;
        SmartfoxManager.onReactivateMission -= ReadyMsetUpdateEvent;
        RalveLixInputManager.missionReadyButtonEvent-= OnReadyClick;
    }
    /// <summary>
    /// Name and visibility come from GameManager; only the avatar index is taken from the event
    /// and must fit avatarSprites.
    /// </summary>
    public void OnPlayerDetailsUpdateLeftEvent(int milage, string player, int avatarid, int pos)
    {
        if (leftPilotName != null)
        {
                leftPilotName.text = GameManager.currentPilotNick;
        }
        // An empty nick hides the image instead of showing an avatar with no name.
        if (GameManager.currentPilotNick!="")
        {
            LeftPilotImage.gameObject.SetActive((true));
            LeftPilotImage.sprite=avatarSprites[avatarid];
        }
        else
        {
            LeftPilotImage.gameObject.SetActive((false));
        }
    }
    public void OnPlayerDetailsUpdateRightEvent(int milage, string player,int avatarid,int pos)
    {
        if (leftPilotName != null)
        {
            rightPilotName.text =GameManager.currentPco_pilotNick;
        }
        // Same rule for the right seat, using the co-pilot nick.
        if (GameManager.currentPco_pilotNick!="")
        {
            rightPilotImage.gameObject.SetActive((true));
            rightPilotImage.sprite=avatarSprites[avatarid];
        }
        else
        {
            rightPilotImage.gameObject.SetActive((false));
        }
    }

    /// <summary>
    /// Avatar indices from GameManager must be within avatarSprites; images are only turned on
    /// here, never off.
    /// </summary>
    public void SetPilotData()
    {
        if (leftPilotName != null)
        {
            leftPilotName.text = GameManager.currentPilotNick;
            rightPilotName.text =GameManager.currentPco_pilotNick;
            LeftPilotImage.sprite = avatarSprites[GameManager.avatarLeft];
            rightPilotImage.sprite = avatarSprites[GameManager.avatarRight];
        }
        if (GameManager.currentPilotNick!="")
        {
            LeftPilotImage.gameObject.SetActive((true));
        }
        if (GameManager.currentPco_pilotNick!="")
        {
            rightPilotImage.gameObject.SetActive((true));
        }
        JoinFlightScreen = true;
    }

    private void HideReadyButton()
    {
        if (readyButton != null)
        {
            readyButton.SetActive(false);
        }
    }
    
    public void OnReadyClick()
    {
        // Repeated clicks or input events do nothing until ReadyMsetUpdateEvent resets the flag.
        if (!isReadyOn)
        {
            SoundManager.instance.PlayButtonClick();
            isReadyOn = true;
            GameManager.isPilotReady = true;
            readyButton.SetActive(false);
            // Only the left seat contacts the server; other seats just mark themselves ready and
            // hide the button.
            if (GameManager.seatSide == Side.LEFT)
            {
                ISFSObject data = new SFSObject();
                // Payload carries the selected mission id, lId fixed at 1 and the game-server room
                // id.
                data.PutInt("mId", GameManager.selectedMission.missionId);
                data.PutInt("lId", 1);
                data.PutInt("rId", GameManager.GS_room_Id);
                Network.MessageDispatcher.Instance.SendExtensionRequest("$Unity.mset", data);
                SmartfoxManager.instance.sendPublicCommand("CrewReady");
				Debug.Log("mset sent " + GameManager.selectedMission.missionId);
            }
            Debug.Log("mset ready");
        }
    }

    public void ReadyMsetUpdateEvent()
    {
        {
            // Shows the button again and allows another ready click.
            readyButton.SetActive(true);
            isReadyOn = false;

        }
    }

	public void StartSimulator()
	{
		// Switches to user type 3 before restarting, the value Start checks to hide the ready
		// button.
		GameManager.userType = 3;
        GameStateManager.instace.restartCockpit();
	}
	
    public void OnNextClick()
    {
		GameStateManager.instace.restartCockpit();
	}

    private void Load()
    {
        missionName.text = GameManager.selectedMission.missionName;
        missionDes.text = GameManager.selectedMission.missionDescription;
		// Tour mode adds the place list under root. Outside a tutorial it is moved to a fixed
		// local pose; in a tutorial it keeps the prefab's own local transform.
		if (GameStateManager.gameMode == "3")
        {
            var go=Instantiate(placeListObject,root,false);
            if (!GameManager.IsTutorial)
            {
                go.transform.localPosition = new Vector3(2.32f, 0.218f, -1.13f);
                go.transform.localRotation = Quaternion.Euler(0,125,0);
                go.transform.localScale = Vector3.one*0.0035f;
            }
        }
    }
    public void OnExitClicked()
    {
        SoundManager.instance.PlayButtonClick();
        // Quits the application.
        Application.Quit();
    }
}
