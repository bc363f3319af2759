using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the frame rate from unscaled delta time, so time-scale changes have no effect on it.
/// </summary>
public class FPSCounter : MonoBehaviour
{

    public Text text;
    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Truncates to an int; red below 10 fps, yellow below 30 fps.
        int fps = (int)(1.0f / Time.unscaledDeltaTime);
        text.text = "fps: "+fps;
        if (fps < 10)
        {
            text.color = Color.red;
        }
        else if (fps < 30)
        {
            text.color = Color.yellow;
        }
        else
        {
            text.color = Color.green;
        }
    }



}
