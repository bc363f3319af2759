/*
 * An on-screen keypad that adds characters to the input up to maxCharacters and removes the last
 * one on backspace. The click sound plays even when a key is ignored.
 */
using UnityEngine;
using TMPro;

public class PasscodeKeyboard : MonoBehaviour
{
    public TMP_InputField input;
    public int maxCharacters = 6;

    public void ClickKey(string character)
    {
        if (input.text.Length < maxCharacters)
        {
            input.text += character;
        }

        SoundManager.instance?.PlayButtonClick();
    }

    public void Backspace()
    {
        if (input.text.Length > 0)
        {
            input.text = input.text.Substring(0, input.text.Length - 1);
        }

        SoundManager.instance?.PlayButtonClick();
    }
}
