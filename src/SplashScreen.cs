using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
    /// <summary>
    /// Static, so the flag outlives this scene; Loading opens the server settings popup when it is set.
    /// </summary>
    public static bool serverPopupOpen;
    float startTime;

    // Start is called before the first frame update
    void Start()
    {
        startTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.I))
        {
            ServerInfo();
        }

        // Loading2d is requested once more than 1 s has passed, and Update repeats the request on
        // each later frame.
        if (Time.time - startTime > 1.0f)
        {
            ToMainMenuScene();
        }
    }

    void ServerInfo()
    {
        serverPopupOpen = true;
    }

    void ToMainMenuScene()
    {
        SceneManager.LoadScene("Loading2d");
    }
}
