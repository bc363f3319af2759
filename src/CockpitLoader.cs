/*
 * Builds the cockpit scene for the current user. Load picks a video source and a cockpit layout
 * from GameManager flags, instantiates prefabs, and stores them in fields and in static references
 * (instance, pilotcockPit, webRTCPlayer, gunnerData, currentCockpitData) that other code reads.
 * isLoaded lets Load build only once until ReleaseObjects destroys everything and clears the flag.
 * A ground-camera MediaPlayerCtrl can be swapped in by URL, and the Show methods choose which
 * player's camera object is active. Awake subscribes to a cockpit-mode event that shows or hides
 * the cockpit object.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using UnityEngine.UI;
using Sfs2X.Core;
using Sfs2X.Requests;
using System;
using System.Security.Cryptography;
using Unity.WebRTC.AntMedia.SDK;
using UnityEngine.Rendering.Universal;

public class CockpitLoader : MonoBehaviour
{
    [SerializeField] private bool DisableEditorVideo = false;
    [SerializeField] private int cockpitSeleted = 0;
    public GameObject virtualOrigin, virtualCamera, virtualCameraRight;
    [SerializeField] GameObject screen360Prefab, screenFlatPrefab,screenFlat2dPrefab, screenMobilePrefab, cockpit2dCrewPrefab, cockpit2dCrewMobilePrefab, cockpitARPrefab;
    GameObject screen360Object;
    public GameObject webRTCPlayerPrefab, webRTCPlayerStereoPrefab;
    public GameObject videoObject, videoStereo, localVideoObject, simulatorPrefab;
    public bool isVideoLoaded, isVideoLoadError;
    public static GunnerData gunnerData;
    private GameObject cockpitObject;
    public static CockpitData currentCockpitData;
    public static GameObject pilotcockPit;
    public static SimulationManager simulationManager;
    public static CockpitLoader instance;
    public MediaPlayerCtrl.MEDIA_ERROR videoErrorCode;
    public MediaPlayerCtrl groundCameraPlayer;
    public static WebRTCPlayer webRTCPlayer;
    bool isLoaded = false;

    private void Awake()
    {
        // instance is static and each Awake overwrites it, so the last loader to wake is the one
        // other code reaches.
        instance = this;
        isVideoLoaded = false;
        // OnDestroy removes the handler, so the static event never reaches a destroyed loader.
        CockpitChangeButton.CockpitModeChange += OnCockpitChange;
    }

    private void OnDestroy()
    {
        CockpitChangeButton.CockpitModeChange -= OnCockpitChange;
    }

    void OnCockpitChange(bool isActive)
    {
        cockpitObject.SetActive(isActive);
    }

    /// <summary>
    /// Destroys every object Load may have created and nulls the references, including the static
    /// ones, then clears isLoaded so the next Load rebuilds from scratch. Each Destroy is guarded
    /// because different Load branches leave different objects unset.
    /// </summary>
    public void ReleaseObjects()
    {
        Debug.Log("ReleaseObjects " + cockpitObject);

        if (pilotcockPit != null)
            GameObject.Destroy(pilotcockPit);
        pilotcockPit = null;
        if (cockpitObject != null)
            GameObject.Destroy(cockpitObject);
        cockpitObject = null;
        if (screen360Object != null)
            GameObject.Destroy(screen360Object);
        screen360Object = null;

        if(groundCameraPlayer != null)
        {
            GameObject.Destroy(groundCameraPlayer.gameObject);
            groundCameraPlayer = null;
        }
        if (webRTCPlayer != null)
        {
            GameObject.Destroy(webRTCPlayer.gameObject);
        }
        webRTCPlayer = null;
        isVideoLoadError = false;
        isLoaded = false;
    }

    public void ReleaseGroundCameraPlayer()
    {
        if (groundCameraPlayer != null)
        {
            GameObject.Destroy(groundCameraPlayer.gameObject);
            groundCameraPlayer = null;
        }
    }

    /// <summary>
    /// Keeps the existing player when the URL is unchanged; otherwise destroys it and instantiates
    /// videoObject with the new URL. GroundCameraSwitchButton.isEnable then decides which camera
    /// object starts hidden: when set, the WebRTC camera is hidden so the ground camera shows, so
    /// webRTCPlayer must already exist; otherwise the new ground camera starts hidden.
    /// </summary>
    public void PlayGroundCamera(string url)
    {
        if (groundCameraPlayer != null)
        {
            if (groundCameraPlayer.m_strFileName.Equals(url))
            {
                return;
            }else
            {
                GameObject.Destroy(groundCameraPlayer.gameObject);
                groundCameraPlayer = null;
            }
        }
        GameObject obj = Instantiate(videoObject);
        groundCameraPlayer = obj.GetComponent<MediaPlayerCtrl>();
        groundCameraPlayer.m_strFileName = url;
        if (GroundCameraSwitchButton.isEnable)
        {
            webRTCPlayer.GetComponent<LiveVideoScreens>().cameraObject.SetActive(false);
        } else
            groundCameraPlayer.GetComponent<LiveVideoScreens>().cameraObject.SetActive(false);
    }

    /// <summary>
    /// Shows the ground camera and hides the WebRTC one; ShowSwitchedPlayer does the reverse.
    /// webRTCPlayer is used without a null check, so Instance360LiveVideo must have run first.
    /// </summary>
    public void ShowGroundCameraPlayer()
    {
        if (groundCameraPlayer != null)
            groundCameraPlayer.GetComponent<LiveVideoScreens>().cameraObject.SetActive(true);
        webRTCPlayer.GetComponent<LiveVideoScreens>().cameraObject.SetActive(false);
    }

    public void ShowSwitchedPlayer()
    {
        if (groundCameraPlayer != null)
            groundCameraPlayer.GetComponent<LiveVideoScreens>().cameraObject.SetActive(false);
        webRTCPlayer.GetComponent<LiveVideoScreens>().cameraObject.SetActive(true);
    }

    public void Load()
    {
        // Only ReleaseObjects resets isLoaded, so a second Load without it returns at once.
        if (isLoaded)
            return;
        isLoaded = true;

        if (pilotcockPit != null)
            GameObject.Destroy(pilotcockPit.gameObject);

        if (cockpitObject != null)
            GameObject.Destroy(cockpitObject);

        // cockpitSeleted becomes the number in the Resources path used by InstanceCockpit, e.g.
        // panVideo 1 loads Cockpits/cockpit1.
        cockpitSeleted = GameManager.panVideo;
        // Three exclusive branches: userType 3 gets the simulator and no live video,
        // rightHandsGaming forces cockpit 1 on the 360 screen, and anything else starts the WebRTC
        // live video.
        if (GameManager.userType == 3)
        {
            simulationManager = Instantiate(simulatorPrefab, this.transform.parent).GetComponent<SimulationManager>();
            isVideoLoaded = true;
            // The virtual camera clears to a solid colour in this branch, where no live video
            // player is created.
            virtualCamera.GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
        }else if(GameManager.rightHandsGaming)
        {
            // Writes 1 back into GameManager.panVideo and sets simulatorFrom to 1, so the
            // 360-cockpit path below is taken.
            cockpitSeleted = GameManager.panVideo = 1;
            GameManager.simulatorFrom = 1;
            // Adds layers 8 and 9 to the main camera's culling mask with bitwise OR, keeping the
            // layers already set.
            Camera.main.cullingMask |= 1 << 8;
            Camera.main.cullingMask |= 1 << 9;
            virtualCamera.SetActive(false);
            virtualOrigin.transform.position = new Vector3(0, -2, 0);
        }
        else
        {
            Instance360LiveVideo();
        }

        // simulatorFrom 0 builds the flat 2D cockpit; any other value builds the 360 screen, which
        // sets gunnerData and screen360Object.
        if (GameManager.simulatorFrom == 0)
        {
            InstanceCockpitFlat();
        }
        else
        {
            Instance360Cockpit();
        }
        // This must come after Instance360Cockpit, because the rightHandsGaming branch parents to
        // screen360Object and gunnerData.
        InstanceCockpit();

        // A config startmode of fpv starts with the cockpit hidden; cockpitObject has just been
        // set by InstanceCockpit.
        if (ConfigLoader.configData.HasField("startmode") && ConfigLoader.configData["startmode"].str == "fpv")
        {
            cockpitObject.SetActive(false);
        }
    }

    void Instance360LiveVideo()
    {
        GameObject player = null;

        // GameManager.airConditioner selects the stereo player and stacks virtualCamera on its
        // left camera and virtualCameraRight on its right camera; otherwise the mono player's
        // single camera stacks virtualCamera. Adding to the URP camera stack renders the virtual
        // camera after the player's camera.
        if (GameManager.airConditioner)
        {
            player = Instantiate(webRTCPlayerStereoPrefab);
            UniversalAdditionalCameraData ll = player.GetComponent<LiveVideoScreens>().leftCamera.GetUniversalAdditionalCameraData();
            UniversalAdditionalCameraData lr = player.GetComponent<LiveVideoScreens>().rightCamera.GetUniversalAdditionalCameraData();

            ll.cameraStack.Add(virtualCamera.GetComponent<Camera>());
            lr.cameraStack.Add(virtualCameraRight.GetComponent<Camera>());
        }
        else
        {
            player = Instantiate(webRTCPlayerPrefab);
            UniversalAdditionalCameraData l = player.GetComponentInChildren<Camera>().GetUniversalAdditionalCameraData();
            l.cameraStack.Add(virtualCamera.GetComponent<Camera>());
        }
        WebRTCPlayer net_player = player.GetComponent<WebRTCPlayer>();
        // The streaming id is set before InitializedStreaming is called, and the player is then
        // published through the static webRTCPlayer.
        net_player.streamingId = GameManager.currentUserMail;
        net_player.InitializedStreaming();
        webRTCPlayer = net_player;
        isVideoLoaded = true;
    }

    /// <summary>
    /// Without XR it loads the numbered cockpit and hands the cockpit and its seat to
    /// PerformenceTest; with any XR type it loads the shared cockpitForAvatars instead. Both paths
    /// set currentCockpitData from the new object.
    /// </summary>
    void InstanceCockpit()
    {
        if (cockpitObject != null)
            GameObject.Destroy(cockpitObject);
        if (XRManager.xrType == XRType.None)
        {
            cockpitObject = Instantiate((GameObject)Resources.Load("Cockpits/cockpit" + cockpitSeleted), Vector3.zero, Quaternion.identity);
            currentCockpitData = cockpitObject.GetComponent<CockpitData>();
            PerformenceTest.cockpit = cockpitObject;
            PerformenceTest.cockpitSeat = currentCockpitData.seatObject;
        }
        else
        {
            cockpitObject = Instantiate((GameObject)Resources.Load("Cockpits/cockpitForAvatars"), Vector3.zero, Quaternion.identity);
            currentCockpitData = cockpitObject.GetComponent<CockpitData>();
        }

        // Reparents the cockpit and the camera rig under the 360 screen with worldPositionStays
        // false, so they keep their local offsets relative to it, resets the camera to its
        // parent's origin, and moves the avatar under gunnerData.avatarBase360.
        if (GameManager.rightHandsGaming)
        {
            cockpitObject.transform.SetParent(screen360Object.transform, false);
            Transform t = CameraController.Instance.transform;
            t.SetParent(screen360Object.transform, false);
            t.localPosition = Vector3.zero;
            AvatarBase.Instance.transform.SetParent(gunnerData.avatarBase360, false);
        }
    }
    /// <summary>
    /// Creates the 360 screen at the origin, publishes its GunnerData statically and marks the
    /// video as loaded.
    /// </summary>
    void Instance360Cockpit()
    {
        GameObject vc = Instantiate(screen360Prefab, Vector3.zero, Quaternion.identity);
        vc.transform.localPosition = Vector3.zero;
        gunnerData = vc.GetComponent<GunnerData>();
        screen360Object = vc;
        isVideoLoaded = true;
    }

    /// <summary>
    /// otherDroneController picks the crew prefab over the flat 2D screen; both spawn at the same
    /// fixed position turned 180 degrees around Y, and then the CockpitObjectLoader in their
    /// children is loaded.
    /// </summary>
    void InstanceCockpitFlat()
    {
        if (GameManager.otherDroneController)
        {
            pilotcockPit = Instantiate(cockpit2dCrewPrefab, new Vector3(0.354f, 0.165f, -0.197f), Quaternion.Euler(0, -180, 0));
        }
        else
        {
            pilotcockPit = Instantiate(screenFlat2dPrefab, new Vector3(0.354f, 0.165f, -0.197f), Quaternion.Euler(0, -180, 0));
        }
        PerformenceTest.screenFlat = pilotcockPit;
        pilotcockPit.GetComponentInChildren<CockpitObjectLoader>().Load();
    }
}
