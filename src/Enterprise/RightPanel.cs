/*
 * Connects the cockpit's right-hand buttons (reference point, scan, single and interval photo,
 * video recording, panorama) and two text readouts to the Smartfox messaging layer. Load finds
 * each child by path and either adds or fetches its toggle component. For crew who are neither
 * observers nor camera observers, it also adds a click handler that flips the local state and
 * sends a public message. Server events arriving through TSfsManager and MissionSelection then set
 * the same toggles, so the displayed state follows both local clicks and remote changes. OnDestroy
 * removes the subscriptions made in Load.
 */
using Sfs2X.Entities.Data;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace Enterprise
{
    /// <summary>
    /// all the features related to cockpit display .
    /// reference set
    /// lidar scan
    /// photo
    /// video
    /// panorama
    /// distance meter 
    /// shared media count
    /// </summary>
    public class RightPanel : MonoBehaviour
    {
        /// <summary>
        /// Each control is looked up in Load, and a field stays null when its child path is
        /// missing. Apart from OnSharedMediaCountChange, the handlers below assume their control
        /// exists.
        /// </summary>
        ToggleButton referenceSetButton;
        ToggleButtonColor scanButton;
        ToggleButton recordButton;
        ToggleButton panoramaButton;
        ToggleButton photoButton;
        ToggleButton photoMultiButton;
        TMP_Text distanceMText;
        TMP_Text mediaCountText;

        void Start()
        {
            Load();
        }

        /// <summary>
        /// Each call adds new ToggleButton components, click listeners and static event
        /// subscriptions, so it must run only once per panel; Start makes that call.
        /// </summary>
        public void Load()
        {
            GameObject main;
            main = transform.Find("ReferenceSet")?.gameObject;
            if (main != null)
            {
                referenceSetButton= main.AddComponent<ToggleButton>();
                referenceSetButton.LoadSprites("reference_set_button.png", "reference_set__done_button.png", "reference_set_button_gp.png", "reference_set__done_button_gp.png");
               
                // Observers and camera observers get the buttons and their live state but no click
                // handlers, so they can watch without sending commands.
                if (!GameManager.isObserver && GameManager.playerType != CrewRole.CAMERA_OBSERVER)
                {
                    main.GetComponent<Button>().onClick.AddListener(OnReferenceSetClicked);
                }

                // The button starts from the reference-point flag already held by SmartfoxManager,
                // so a panel created mid-session shows the current state.
                referenceSetButton.IsOn = SmartfoxManager.instance.isRefPointSet;
                Debug.Log("basic mode " + GameManager.isEnterpriseBasicMode.ToString());
                // In basic mode the reference, scan and interval-photo buttons are hidden, while
                // single photo, video and panorama stay visible.
                if (GameManager.isEnterpriseBasicMode)  // disble basic functions for vtol cam,truck
                {
                    main.SetActive(false);
                }
            }

            main = transform.Find("Scan")?.gameObject;
            if (main != null)
            {
                // Scan keeps the ToggleButtonColor already on its object instead of adding one,
                // and it stays disabled until a reference point exists.
                scanButton = main.GetComponent<ToggleButtonColor>();
                scanButton.SetInteractable(SmartfoxManager.instance.isRefPointSet);
                

                if (!GameManager.isObserver && GameManager.playerType != CrewRole.CAMERA_OBSERVER)
                {
                    main.GetComponent<Button>().onClick.AddListener(OnScanClicked);
                }

                if (GameManager.isEnterpriseBasicMode)  // disble basic functions for vtol cam,truck
                {
                    main.SetActive(false);
                }

            }
            main = transform.Find("photo/TakePhoto")?.gameObject;
            if (main != null)
            {
                // Unlike the other buttons, this one is never flipped through IsOn; OnPhotoClicked
                // calls PressButton on each click instead.
                photoButton = main.AddComponent<ToggleButton>();
                photoButton.LoadSprites("take_picture_button.png", "taking_picture_button.png", "take_picture_button_gp.png", "taking_picture_button_gp.png");
                if (!GameManager.isObserver && GameManager.playerType != CrewRole.CAMERA_OBSERVER)
                {
                    main.GetComponent<Button>().onClick.AddListener(OnPhotoClicked);
                }
            }
            main = transform.Find("photo/TakePhotoMulti")?.gameObject;
            if (main != null)
            {
                photoMultiButton = main.AddComponent<ToggleButton>();
                photoMultiButton.LoadSprites("take_single_picture_multi_button.png", "take_single_picture_multi_active_button.png", "take_picture_multi_button_gp.png", "take_single_picture_multi_button.png");
                if (!GameManager.isObserver && GameManager.playerType != CrewRole.CAMERA_OBSERVER)
                {
                    main.GetComponent<Button>().onClick.AddListener(OnPhotoMultiClicked);
                }

                if (GameManager.isEnterpriseBasicMode)  // disble basic functions for vtol cam,truck
                {
                    main.SetActive(false);
                }
            }

            main = transform.Find("RecordVideo")?.gameObject;
            if (main != null)
            {
                recordButton = main.AddComponent<ToggleButton>();
                recordButton.LoadSprites("start_recording_button.png", "stop_recording_button.png","start_recording_button_gp.png", "stop_recording_button_gp.png");
                if (!GameManager.isObserver && GameManager.playerType != CrewRole.CAMERA_OBSERVER)
                {
                    main.GetComponent<Button>().onClick.AddListener(OnRecordVideoClicked);
                }
            }

            main = transform.Find("Panorama")?.gameObject;
            if (main != null)
            {
                panoramaButton = main.AddComponent<ToggleButton>();
                panoramaButton.LoadSprites("panorama_button.png", "panorama_button_stop.png", "panorama_button_gp.png", "panorama_button_gp_stop.png");
                // Panorama also gets a sprite for its disabled look.
                panoramaButton.LoadDisabledSprite("panorama_button_disabled.png", false);
            }

            // The distance readout lives under the ReferenceSet object, so it is hidden with that
            // button in basic mode.
            main = transform.Find("ReferenceSet/RadiusfText")?.gameObject;
            if (main != null)
            {
                distanceMText = main.GetComponent<TMP_Text>();
            }
            main = transform.Find("photo/MediaCountText")?.gameObject;
            if (main != null)
            {
                mediaCountText = main.GetComponent<TMP_Text>();
                // Shows the shared-media count TSfsManager already holds, before any OnCountUpdate
                // arrives.
                mediaCountText.text = TSfsManager.countUpdate.ToString();

            }
            // These events are static, so a handler would stay registered after this panel is
            // destroyed unless OnDestroy removes it. The lists here and in OnDestroy must be kept
            // in step.
            TSfsManager.OnRecardVideo += OnMediaStatusChange;////video
            TSfsManager.OnRadiusData += OnDistanceMChange;

            TSfsManager.OnRefPointChange += OnLocationSetChange;
            TSfsManager.OnScanStartStop += OnScanStatusChange;
            TSfsManager.OnMoveAnother += OnPhotoMultiChange;
            TSfsManager.OnCountUpdate += OnSharedMediaCountChange;
            MissionSelection.MissionIndexChanged += OnMissionChanged;
            TSfsManager.OnRefPointSetChange += OnRefPointSetChange;
        }

        /// <summary>
        /// Reads the count from TSfsManager rather than from an argument. The null check covers
        /// panels without a MediaCountText child.
        /// </summary>
        void OnSharedMediaCountChange()
        {
            if (mediaCountText!=null)
            {
                mediaCountText.text = TSfsManager.countUpdate.ToString();
            }
        }

        public void OnDistanceMChange(int distanceM)
        {
            // The unit suffix is chosen by the GameManager.isMetric flag. The number itself is shown
            // unconverted.
            if (GameManager.isMetric)
            {
                distanceMText.text = distanceM.ToString() + "m";
            }
            else
            {
                distanceMText.text = distanceM.ToString() + "ft";
            }
        }

        void OnDestroy()
        {
            TSfsManager.OnRecardVideo -= OnMediaStatusChange;////video
            TSfsManager.OnRadiusData -= OnDistanceMChange;
            TSfsManager.OnRefPointChange -= OnLocationSetChange;
            TSfsManager.OnScanStartStop -= OnScanStatusChange;
            TSfsManager.OnMoveAnother -= OnPhotoMultiChange;
            TSfsManager.OnCountUpdate -= OnSharedMediaCountChange;
            MissionSelection.MissionIndexChanged -= OnMissionChanged;
            TSfsManager.OnRefPointSetChange -= OnRefPointSetChange;
        }

        /// <summary>
        /// A byUser of 0 brings back the reference button and makes scanning depend on the
        /// reference flag again. Any other value hides the reference button and enables scanning
        /// regardless. Basic mode returns first because those buttons stay hidden there.
        /// </summary>
        public void OnMissionChanged(int byUser, int missionId)
        {
            if (GameManager.isEnterpriseBasicMode)
                return;
            if (byUser == 0)
            {
                referenceSetButton.gameObject.SetActive(true);
                scanButton.SetInteractable(SmartfoxManager.instance.isRefPointSet);
            }
            else
            {
                referenceSetButton.gameObject.SetActive(false);
                scanButton.SetInteractable(true);
            }

        }

        /// <summary>
        /// Only scan availability changes here. Unlike OnLocationSetChange, this handler also runs
        /// in basic mode and leaves the reference button alone.
        /// </summary>
        void OnRefPointSetChange(bool isSet)
        {
            scanButton.SetInteractable(isSet);
        }
        public void OnLocationSetChange(bool isSet, double longi, double lat)
        {
            if (GameManager.isEnterpriseBasicMode)
                return;
            // The reference button follows the server's isSet, which can undo the flip made in
            // OnReferenceSetClicked. Scanning is enabled exactly when a point is set.
            referenceSetButton.IsOn = isSet;
            scanButton.SetInteractable(isSet);
        }

        /// <summary>
        /// OnMediaStatusChange and OnPhotoMultiChange write GameManager.isTakeMultiplePhoto as
        /// well, so the flag holds whatever the latest of those three events said.
        /// </summary>
        void OnScanStatusChange(bool isSet)
        {
            scanButton.IsOn = isSet;
            GameManager.isTakeMultiplePhoto = isSet;
        }
        void OnMediaStatusChange(int status)
        {
            // Only status 1 counts as recording; 0 or any other value, such as 2, turns both the
            // button and the shared flag off.
            bool newStatus = status == 1;
            recordButton.IsOn = newStatus;
            GameManager.isTakeMultiplePhoto = newStatus;
        }

        /// <summary>
        /// Wraps a parameterless action in an EventTrigger entry for the given pointer event type,
        /// discarding the event data.
        /// </summary>
        EventTrigger.Entry EntryMaker(EventTriggerType type, UnityAction action) /// single pointer trigger setup
        {
            EventTrigger.Entry eventTrigger = new EventTrigger.Entry
            {
                eventID = type
            };
            eventTrigger.callback.AddListener((eventData) => { action.Invoke(); });

            return eventTrigger;
        }

        public void OnReferenceSetClicked()
        {
            Debug.Log("OnReferenceSetClicked"); 
            // The button flips at once, and the message follows its new state. On sends the
            // player's current longitude and latitude as the reference point; off sends a removal.
            // The server's answer arrives later through OnLocationSetChange.
            referenceSetButton.IsOn = !referenceSetButton.IsOn;
            if (referenceSetButton.IsOn)
            {
                SmartfoxManager.instance.sfsPublicMessages.refPoint(SmartfoxManager.instance.current_longitude, SmartfoxManager.instance.current_latitude);
            }
            else
            {
                SmartfoxManager.instance.sfsPublicMessages.refPointRemoved();
            }
            SoundManager.instance.PlayButtonClick();
        }

        public void OnScanClicked()
        {
            Debug.Log("OnScanClicked");
            // The prompt wording follows the current state. Only if the user confirms does the
            // toggle flip and the scan message go out; cancelling does nothing. The click sound
            // plays as soon as the popup opens.
            PopupWindowManager.Instance.OpenINAppConfirmationPopup(scanButton.IsOn ? "Stop Scan ?":"Start Scan ?", ()=> {              
                                                                                        scanButton.IsOn = !scanButton.IsOn;                                                                                        
                                                                                                // scan takes no argument, so the same message is
                                                                                                // sent for both start and stop.
                                                                                                SmartfoxManager.instance.sfsPublicMessages.scan();
                                                                                    },
                                                                                    () => {});
            SoundManager.instance.PlayButtonClick();
        }

        public void OnPhotoClicked()
        {
            SoundManager.instance.PlayButtonClick();
            photoButton.PressButton();
            SmartfoxManager.instance.sfsPublicMessages.shoot_photo();
            Debug.Log("take photo");
        }
        public void OnPhotoMultiClicked()
        {
            photoMultiButton.IsOn = !photoMultiButton.IsOn;
            SoundManager.instance.PlayButtonClick();
            // The new state is passed with the message, telling the server whether interval
            // shooting should start or stop.
            SmartfoxManager.instance.sfsPublicMessages.camera_interval_shoot(photoMultiButton.IsOn);
            Debug.Log("take photo");
        }
        void OnPhotoMultiChange(bool status)
        {
            // Applies a server-side change of interval shooting, setting the button without
            // sending anything back.
            photoMultiButton.IsOn = status;
            GameManager.isTakeMultiplePhoto = status;
        }
      
        public void OnRecordVideoClicked()
        {
            Debug.Log("OnRecordVideoClicked");
            // As with scan, record_video carries no state, so only the local toggle tells start
            // from stop.
            recordButton.IsOn = !recordButton.IsOn;
            SmartfoxManager.instance.sfsPublicMessages.record_video();
            SoundManager.instance.PlayButtonClick();
        }

        public void OnPanoramaClicked()
        {
            Debug.Log("OnPanoramaClicked");
            // Follows the same pattern as recording, for panorama.
            panoramaButton.IsOn = !panoramaButton.IsOn;
            SmartfoxManager.instance.sfsPublicMessages.panorama();
            SoundManager.instance.PlayButtonClick();
        }
    }
}
