using UnityEngine;

/// <summary>
/// P key swaps the main canvas and the fullscreen canvas.
/// </summary>
public class FullScreenToggle : MonoBehaviour
{
    [SerializeField]
    private GameObject mainCanvas;
    [SerializeField]
    private GameObject fullscreenCanvas;

    /// <summary>
    /// Starts false, which assumes the main canvas is active and fullscreen is hidden in the scene.
    /// </summary>
    bool isOn = false;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            isOn = !isOn;
            mainCanvas.SetActive(!isOn);
            fullscreenCanvas.SetActive(isOn);
        }
    }
}
