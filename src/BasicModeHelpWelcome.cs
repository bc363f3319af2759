/*
 * Holds a background image and mobile and XR sprites; its Awake and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class BasicModeHelpWelcome : MonoBehaviour
{
    [SerializeField]
    Image bg;

    [SerializeField]
    Sprite mobileSprite;
    [SerializeField]
    Sprite xrSprite;

    void Awake()
    {
    }

    void Update()
    {
        
    }
}
