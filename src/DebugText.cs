/*
 * Shows debug messages in one UI Text, reached through a static instance set in Awake, either
 * replacing the text or appending it after a tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugText : MonoBehaviour
{
    public static DebugText instance;
    public Text debugText;

	void Awake()
    {
        instance = this;
	}

    public void UpdateText (string s)
    {
        debugText.text = s;
    }

    public void AddText(string s)
    {
        debugText.text += "\t" +  s;
    }
}
