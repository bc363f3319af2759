using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets narrower screens keep their layout by scaling the canvas to width.
/// </summary>
public class DroneUIScale : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        float ratio = (float)Screen.width / (float)Screen.height;

        // Below about 16:9 (1.7 width to height) the canvas matches width; wider screens keep the
        // scaler's configured setting.
        if (ratio < 1.7f)
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
        }

    }
}
