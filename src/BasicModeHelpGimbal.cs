/*
 * Swaps the background to the gimbal sprite when the config's "help" entry is "gimbal".
 */
using UnityEngine;
using UnityEngine.UI;

public class BasicModeHelpGimbal : MonoBehaviour
{
    [SerializeField]
    Image bg;
    [SerializeField]
    Sprite gimbal;

    void Awake() {       
        if(ConfigLoader.configData["help"].str == "gimbal") {
            bg.sprite = gimbal;
        }
    }
}
