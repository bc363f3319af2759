/*
 * Runs the first screen. After a two-second logo it shows the terms and privacy window until the
 * user agrees. Once agreement is stored and more than two seconds have passed since Start, Update
 * moves on to LoadingScene. Agreement is read from PlayerPrefs in Start and written by
 * AgreeAndContinue, and an open settings popup holds the move back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
	[SerializeField] GameObject logoObject;
	[SerializeField] GameObject settingsPopup;
	[SerializeField] GameObject TC_PrivacypolicyWindow;
	[SerializeField] GameObject xrselectionWindow;
	[SerializeField] Toggle arToggle; 
	string agreementKey = "pv";
	string otherKey = "xr";
	int agreement;
	int xrAgreement;
	public bool enableARCheck; 
	bool allowLogoClick = true;
	/// <summary>
	/// Set in Start; Update waits until more than two seconds after it.
	/// </summary>
	public static float timeStamp; 

	void Start()
	{
		timeStamp = Time.time; 
		VideoQuality.instance.Load();
		TC_PrivacypolicyWindow.SetActive(false);
		if (SplashScreen.serverPopupOpen) settingsPopup.SetActive(true);
		agreement = PlayerPrefs.GetInt(agreementKey, 0);
		xrAgreement = PlayerPrefs.GetInt(otherKey, 0);
        // The stored XR value is overridden with 1, so the logo path never opens the XR selection
        // window and Update's xrAgreement test passes.
        xrAgreement = 1;
        StartCoroutine(DisplayLogo());
	}

	IEnumerator DisplayLogo()
	{
		yield return new WaitForSeconds(2);
		if (logoObject != null)
			logoObject.SetActive(false);

		if (agreement == 1)
		{
			TC_PrivacypolicyWindow.SetActive(false);
			if (enableARCheck && xrAgreement == 0)
			{
				if (xrselectionWindow != null)
					xrselectionWindow.SetActive(true);
			}
		}
		else
		{
			TC_PrivacypolicyWindow.SetActive(true);
			if (xrselectionWindow != null)
				xrselectionWindow.SetActive(false);
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.I))
		{
			settingsPopup.SetActive(true);
		}

		// While the popup is open, including after pressing I, the scene change is held.
		if (settingsPopup.activeSelf)
			return;
		
		if (agreement == 1 && xrAgreement != 0 && allowLogoClick && Time.time - timeStamp > 2)
		{
            GoToHome();
        }
	}

	public void AgreeAndContinue()
	{
		TC_PrivacypolicyWindow.SetActive(false);
		PlayerPrefs.SetInt(agreementKey, 1);
		PlayerPrefs.Save();
		agreement = 1;
		if (enableARCheck)
		{
			if (xrselectionWindow != null)
				xrselectionWindow.SetActive(true);
		}
	}

	public void NotAgreeAndExit()
	{
		Application.Quit();
	}

	void xrToggle(bool flag)
	{

	}

	public void ContinueClicked()
	{
	}

	public static void GoToHome()
	{
		if (ServerSettingsPopup.privateServerSelected == 1)
		{
			GameManager.serverLoc = ServerSettingsPopup.serverip;
			// The chosen private server's ip replaces the base URL, with http in front and a
			// trailing slash, before the scene loads.
			GameManager.baseServerUrl = "http://" + ServerSettingsPopup.serverip + "/";
		}
		
		ServerInfo.instance.Load();
		SceneManager.LoadScene( "LoadingScene");
	}
}
