/*
 * Turns a button into a keyboard key whose character is its GameObject name. Awake shows that name
 * in lower case and hooks the click, ToggleUpperCase switches the shown case, and a click sends
 * the shown text to CodeEntryInputManager.Instance.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KeyValue : MonoBehaviour
{

    TMP_Text text;

    private void Awake()
    {
        text = GetComponentInChildren<TMP_Text>();
        text.text = gameObject.name.ToLower();
        GetComponent<Button>().onClick.AddListener(OnClicked);
    }

    public void ToggleUpperCase(bool isUpperCase)
    {
        if (isUpperCase)
        {
          text.text = gameObject.name.ToUpper();
        }
        else
        { 
          text.text = gameObject.name.ToLower();
        }
    }

    private void OnClicked()
    {
        CodeEntryInputManager.Instance.AddInput(text.text);
        if (SoundManager.instance != null)
            SoundManager.instance.PlayButtonClick();
    }
}
