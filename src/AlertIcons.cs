/*
 * Shows drone and phone status icons on the HUD, each switching between assigned sprites based on
 * values from the server. Start can limit the visible icons to those named in the "alerticons"
 * config, hides six more in testing mode, and then subscribes to SmartfoxManager's alert, admin
 * and battery events. UpdateAlertIcons rereads every status from the shared
 * SmartfoxManager.alertSFSO object each time an alert message arrives, while the battery and admin
 * icons are driven by their own events. Icons are shown or hidden only in Start; later updates
 * change sprites only.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertIcons : MonoBehaviour
{
	[SerializeField]
	private Image compassImage;

	[SerializeField]
	private Image gpsImage;

	[SerializeField]
	private Image batteryImage;

	[SerializeField]
	private Image networkImage;

	[SerializeField]
	private Image collisionImage;

	[SerializeField]
	private Image signalImage;

	[SerializeField]
	private Image weatherImage;

	[SerializeField]
	private Image diskImage;

	[SerializeField]
	private Image sdcardImage;

	[SerializeField]
	private Image adminImage;

	[SerializeField]
	private Image phoneBatteryImage;

	[SerializeField]
	private Image phoneTempImage;

	/// <summary>
	/// Each sprite array is read at indices 0 and 1 and needs at least two entries; index 0 is used
	/// when the value is 1 (for weather, 0 or 1; for signal, above 50).
	/// </summary>
	[SerializeField]
	private Sprite[] compassSprite;

	[SerializeField]
	private Sprite[] gpsSprite;

	[SerializeField]
	private Sprite batteryBlueSprite;

	[SerializeField]
	private Sprite batteryYellowSprite;

	[SerializeField]
	private Sprite batteryRedSprite;

	[SerializeField]
	private Sprite[] networkSprite;

	[SerializeField]
	private Sprite[] collisionSprite;

	[SerializeField]
	private Sprite[] signalSprite;

	[SerializeField]
	private Sprite[] weatherSprite;

	[SerializeField]
	private Sprite diskOnSprite;

	[SerializeField]
	private Sprite diskErrorSprite;

	[SerializeField]
	private Sprite sdcardOnSprite;

	[SerializeField]
	private Sprite sdcardErrorSprite;

	[SerializeField]
	private Sprite adminOnSprite;

	[SerializeField]
	private Sprite adminOffSprite;

	[SerializeField]
	private Sprite phoneBatteryFullSprite;

	[SerializeField]
	private Sprite phoneBatteryMiddleSprite;

	[SerializeField]
	private Sprite phoneBatteryLowSprite;

	[SerializeField]
	private Sprite phoneTempFullSprite;

	[SerializeField]
	private Sprite phoneTempMiddleSprite;

	[SerializeField]
	private Sprite phoneTempLowSprite;

	private void Start()
	{
		// When the section is present, every icon is hidden first and only the keys listed under
		// "elements" are shown again; unknown keys are ignored. Without the section, the icons
		// keep their scene states.
		if (ConfigLoader.configData.HasField("alerticons"))
		{
			compassImage.gameObject.SetActive(false);
			gpsImage.gameObject.SetActive(false);
			batteryImage.gameObject.SetActive(false);
			networkImage.gameObject.SetActive(false);
			collisionImage.gameObject.SetActive(false);
			signalImage.gameObject.SetActive(false);
			weatherImage.gameObject.SetActive(false);
			diskImage.gameObject.SetActive(false);
			sdcardImage.gameObject.SetActive(false);
			adminImage.gameObject.SetActive(false);
			phoneBatteryImage.gameObject.SetActive(false);
			phoneTempImage.gameObject.SetActive(false);
			JSONObject elements = ConfigLoader.configData["alerticons"]["elements"];
			for (int i = 0; i < elements.Count; i++)
			{
				switch (elements[i]["key"].str)
				{
				case "compass":
					compassImage.gameObject.SetActive(true);
					break;
				case "gps":
					gpsImage.gameObject.SetActive(true);
					break;
				case "battery":
					batteryImage.gameObject.SetActive(true);
					break;
				case "network":
					networkImage.gameObject.SetActive(true);
					break;
				case "collision":
					collisionImage.gameObject.SetActive(true);
					break;
				case "signal":
					signalImage.gameObject.SetActive(true);
					break;
				case "weather":
					weatherImage.gameObject.SetActive(true);
					break;
				case "disk":
					diskImage.gameObject.SetActive(true);
					break;
				case "sdcard":
					sdcardImage.gameObject.SetActive(true);
					break;
				case "admin":
					adminImage.gameObject.SetActive(true);
					break;
				case "phonebattery":
					phoneBatteryImage.gameObject.SetActive(true);
					break;
				case "phonetemp":
					phoneTempImage.gameObject.SetActive(true);
					break;
				}
			}
		}
		SmartfoxManager.onAlertMessage += UpdateAlertIcons;
		SmartfoxManager.onAdminChange += SetupAdminIcon;
		SmartfoxManager.droneBattery += OnBatteryLevelChanged;
		// Runs after the config pass, so testing mode hides these six even when the config lists
		// them.
		if (GameManager.TestingMode)
		{
			compassImage.gameObject.SetActive(false);
			collisionImage.gameObject.SetActive(false);
			signalImage.gameObject.SetActive(false);
			sdcardImage.gameObject.SetActive(false);
			diskImage.gameObject.SetActive(false);
			weatherImage.gameObject.SetActive(false);
		}
		// Called once here so the icons match any alert data already held in alertSFSO.
		UpdateAlertIcons();
		// Observers get no initial admin sprite; theirs changes only through onAdminChange.
		if (!GameManager.isObserver)
		{
			SetupAdminIcon(SmartfoxManager.adminUser);
		}
	}

	private void OnDestroy()
	{
		SmartfoxManager.onAlertMessage -= UpdateAlertIcons;
		SmartfoxManager.onAdminChange -= SetupAdminIcon;
		SmartfoxManager.droneBattery -= OnBatteryLevelChanged;
	}

	private void SetupAdminIcon(bool isAdmin)
	{
		adminImage.sprite = (isAdmin ? adminOnSprite : adminOffSprite);
	}

	/// <summary>
	/// Temperature is ignored. Above 49 is blue, 30 to 49 is yellow, and 29 or below is red, so 50
	/// shows blue and 30 shows yellow.
	/// </summary>
	public void OnBatteryLevelChanged(int battery, int temperature)
	{
		if (battery > 49)
		{
			batteryImage.sprite = batteryBlueSprite;
		}
		else if (battery > 29)
		{
			batteryImage.sprite = batteryYellowSprite;
		}
		else
		{
			batteryImage.sprite = batteryRedSprite;
		}
	}

	private void UpdateAlertIcons()
	{
		// The cast to object makes this a plain reference check; while there is no alert data,
		// every sprite keeps its current value.
		if ((object)SmartfoxManager.alertSFSO != null)
		{
			int compassState = SmartfoxManager.alertSFSO.GetInt("cp");
			compassImage.sprite = ((compassState == 1) ? compassSprite[0] : compassSprite[1]);
			int gpsState = SmartfoxManager.alertSFSO.GetInt("gs");
			gpsImage.sprite = ((gpsState == 1) ? gpsSprite[0] : gpsSprite[1]);
			int networkState = SmartfoxManager.alertSFSO.GetInt("nt");
			networkImage.sprite = ((networkState == 1) ? networkSprite[0] : networkSprite[1]);
			int collisionState = SmartfoxManager.alertSFSO.GetInt("vs");
			collisionImage.sprite = ((collisionState == 1) ? collisionSprite[0] : collisionSprite[1]);
			int weatherState = SmartfoxManager.alertSFSO.GetInt("ww");
			weatherImage.sprite = ((weatherState <= 1) ? weatherSprite[0] : weatherSprite[1]);
			int signalStrength = SmartfoxManager.alertSFSO.GetInt("sg");
			// A strength of exactly 50 falls to signalSprite[1].
			signalImage.sprite = ((signalStrength > 50) ? signalSprite[0] : signalSprite[1]);
			int sdcardStatus = SmartfoxManager.alertSFSO.GetInt("sdstatus");
			// Only status 2 counts as on for the SD card and the disk; any other value shows the
			// error sprite.
			sdcardImage.sprite = ((sdcardStatus == 2) ? sdcardOnSprite : sdcardErrorSprite);
			int diskStatus = SmartfoxManager.alertSFSO.GetInt("imstatus");
			diskImage.sprite = ((diskStatus == 2) ? diskOnSprite : diskErrorSprite);
			int phoneBatteryState = SmartfoxManager.alertSFSO.GetInt("pbs");
			// Phone battery uses 2 for full and 1 for middle, while phone temperature below uses 0
			// for full and 1 for middle; in both, any other value shows the low sprite.
			if (phoneBatteryState == 2)
			{
				phoneBatteryImage.sprite = phoneBatteryFullSprite;
			}
			else if (phoneBatteryState == 1)
			{
				phoneBatteryImage.sprite = phoneBatteryMiddleSprite;
			}
			else
			{
				phoneBatteryImage.sprite = phoneBatteryLowSprite;
			}
			int phoneTempState = SmartfoxManager.alertSFSO.GetInt("pts");
			if (phoneTempState == 0)
			{
				phoneTempImage.sprite = phoneTempFullSprite;
			}
			else if (phoneTempState == 1)
			{
				phoneTempImage.sprite = phoneTempMiddleSprite;
			}
			else
			{
				phoneTempImage.sprite = phoneTempLowSprite;
			}
		}
	}
}
