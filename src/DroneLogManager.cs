/*
 * Keeps one persistent instance that writes a given string into a UI Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DroneLogManager : MonoBehaviour
{
    public static DroneLogManager s_instance;

    public Text debugText;

    void Awake()
    {
        // A later copy destroys itself, so the first instance is kept across scene loads.
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        s_instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void UpdateText(string text)
    {
        debugText.text = text;
    }


}
