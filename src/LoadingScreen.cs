using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class LoadingScreen : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(LoadScene());
        // Keeps the screen from dimming during loading and after it.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    IEnumerator LoadScene()
    { 
        // The short wait lets this screen render before the synchronous load blocks.
        yield return new WaitForSeconds(0.1f);
        // A headset (any XR type other than none and AR) runs in VR mode.
        GameManager.isVRMode = XRManager.xrType != XRType.None && XRManager.xrType != XRType.AR;
        if(XRManager.xrType == XRType.AR)
        {
              // Any XR type other than AR loads the PC menu.
              SceneManager.LoadScene("MenuAR");
        }
        else 
        {
              SceneManager.LoadScene("MenuPC");
        }
       
    }

}
