/*
 * Shows or hides an exit panel when the touchpad is tapped or Escape is pressed. The cockpit
 * collider is turned off while the panel is open. It also handles the exit and cancel choices and
 * the settings toggles that write GameManager's static flags. The tap handler is added in Start
 * and removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuExit : MonoBehaviour
{
    public bool isEnableAll = false;
    public GameObject exitObject;
    public Collider cockpitCollider;
    public bool enableForObserverOnly = false;

    void Awake()
    {
        // The panel starts hidden unless isEnableAll is set.
        if (!isEnableAll)
            exitObject.SetActive(false);

    }

    // Start is called before the first frame update
    void Start()
    {
        RalveLixInputManager.TouchpadTapped += OnTapped;
    }


    private void OnDestroy()
    {
        // The event is static. Removing the handler here keeps it from calling into this destroyed
        // object.
        RalveLixInputManager.TouchpadTapped -= OnTapped;
    }

    private void OnTapped()
    {
        // A tap only opens the panel, while Escape toggles it.
        ShowExit(true);
    }

    // Update is called once per frame
    void Update()
    {
        // Escape is ignored in single-screen mode.
        if(GameManager.isSingleScreen)
        {
            return;
        }
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            ShowExit(!exitObject.activeSelf);
        }
        
    }

    void switchVideoPart()
    {
            StartCoroutine(FadeCoroutine());
            ShowExit(false);
    }
    IEnumerator FadeCoroutine()
    {
        // Finds the object named "Quad" and raises its shader float _addu by 0.5 over about one
        // second. Lerp clamps at 1, so it ends exactly at the target value.
        GameObject go = GameObject.Find("Quad"); 
        Material m = go.GetComponent<MeshRenderer>().material;
        float from = m.GetFloat("_addu");

        float to = from + 0.5f;
        float currentTime = 0;


        while (currentTime < 1)
        {
            currentTime += Time.deltaTime;
            float lerpValue = Mathf.Lerp(from, to, currentTime);
             m.SetFloat("_addu", lerpValue);
            yield return null;

        }

        yield break;
    }

    void ShowExit(bool isEnable)
    {
        if (enableForObserverOnly)
        {
            if (!GameManager.isObserverApp)
                return;
        }

        // For the right seat, the panel moves to x = 0.293.
        if (!GameManager.iAmLeft)
        {
            Vector3 pos = exitObject.transform.localPosition;
            pos.x = 0.293f;
            exitObject.transform.localPosition = pos;
        }
        exitObject.SetActive(isEnable);

        if (cockpitCollider != null)
        {
            // Turning the collider off while the panel is open keeps the cockpit from receiving
            // pointer hits at the same time.
            cockpitCollider.enabled = !isEnable;
        }

    }

    public void OnCancelClick()
    {
        ShowExit(false);
    }

    public void OnExitClick()
    {
        ShowExit(false);
        // The observer app quits. Every other app moves on through GameStateManager.
        if (GameManager.isObserverApp)
        {
            Application.Quit();
            return;
        }
        GameStateManager.instace.toTwitchChat();
    }

    public void OnToggleVoiceCommands(bool value)
    {
        GameManager.isEnableVoice = value;
        Debug.Log("voice commands" + value);
    }

    public void OnToggleObserverMode(bool value)
    {
        GameManager.isObserver = value;
    }

    public void OnLeftSeatToggle(bool value)
    {
        GameManager.iAmLeft = value;
        Debug.Log("left seat "+ value);
    }

    public void OnRightSeatToggle(bool value)
    {
        // Choosing the right seat clears iAmLeft.
        GameManager.iAmLeft = !value;
        Debug.Log("right seat " + value);
    }
}
