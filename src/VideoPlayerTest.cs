/*
 * Shows video player status in a UI Text. Each public method replaces the text with one status
 * word, and ShowBuffering also appends the value it is given, so only the latest event is visible.
 */
using UnityEngine;
using UnityEngine.UI;


public class VideoPlayerTest : MonoBehaviour
{
    public Text debugText;
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }


    public void ShowOpening()
    {
        debugText.text = " opening";
        Debug.Log("opening");
    }
    public void ShowStopped()
    {
        debugText.text = " Stoped";
    }
    public void Error()
    {
        debugText.text = " Error";
    }
    public void ShowErrorEncounter()
    {
        debugText.text = " ErrorEnCounter";
    }

    public void ShowTimeChanged()
    {
        debugText.text = " TimeChanged";
    }
    public void ShowPositionChanged()
    {
        debugText.text = " PosutionChanged";
    }
    public void ShowBuffering(float val)
    {
        debugText.text = " Buffering " + val.ToString();
    }

}
