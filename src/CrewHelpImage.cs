/*
 * At Awake, shows the gimbal help sprite when the config's help entry equals "gimbal".
 */
using UnityEngine;
using UnityEngine.UI;

public class CrewHelpImage : MonoBehaviour
{
    [SerializeField] private Image bg;

    [SerializeField] private Sprite gimbal;

    private void Awake()
    {
        if (ConfigLoader.configData["help"].str == "gimbal")
        {
            bg.sprite = gimbal;
        }
    }
}
