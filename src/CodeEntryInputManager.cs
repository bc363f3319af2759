/*
 * Drives an on-screen keyboard that types into one of two text fields, a passcode and a password.
 * isPassCode picks the active field, and AddInput and OnBackSpacePressed edit only that field.
 * Start, Tab and the two click handlers set it, then SwitchInput colours the active field white
 * and the other grey and focuses the active one. KeyValue buttons found under alphabetObject call
 * AddInput through the static Instance, and caps lock changes the letters those buttons show. Each
 * frame the next button is shown only while both fields hold text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CodeEntryInputManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start; KeyValue click handlers reach this manager through it.
    /// </summary>
    public static CodeEntryInputManager Instance;
    public TMP_InputField passCodeInput;
    public TMP_InputField passwordInput;
    public Image capsLockImage;
    public Sprite capsLockOnSprite;
    public Sprite capsLockOffSprite;
    public GameObject nextButton;
    public GameObject alphabetObject;

    KeyValue[] keyValues;

    bool isPassCode = true;
    bool isCapsLocked = false;
    
    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        passCodeInput.Select();

        // Cached once here; OnCapslockPressed walks this array to restyle each key.
        keyValues = alphabetObject.GetComponentsInChildren<KeyValue>();
        SwitchInput();
    }

    public void AddInput(string key)
    {
        if (isPassCode)
        { 
            passCodeInput.text += key;
        }
        else
        {
            passwordInput.text += key;
        }
    }

    
    // Update is called once per frame
    void Update()
    {
       if(Input.GetKeyDown(KeyCode.Tab))
        {
            isPassCode = !isPassCode;
            SwitchInput();
        }

        // Checked every frame, so the next button follows any edit to either field.
        if(passCodeInput.text != "" && passwordInput.text != "")
        {
            nextButton.SetActive(true);
        }
        else 
        { 
            nextButton.SetActive(false);
        }       
    }

    void SwitchInput()
    {
        if (isPassCode)
        {
            // activate passcode input and deactivate password input
            passCodeInput.GetComponent<Image>().color = Color.white;
            passwordInput.GetComponent<Image>().color = Color.grey;
            passCodeInput.ActivateInputField();
        }
        else
        {
            // activate password input and deactivate passcode input
            passCodeInput.GetComponent<Image>().color = Color.grey;
            passwordInput.GetComponent<Image>().color = Color.white;
            passwordInput.ActivateInputField();
        }
    }

    public void OnPasscodeClicked() 
    {
        isPassCode = true;
        SwitchInput();
        if (SoundManager.instance != null)
            SoundManager.instance.PlayButtonClick();
    }

    public void OnPasswordClicked()
    {
        isPassCode = false;
        SwitchInput();
        if (SoundManager.instance != null)
            SoundManager.instance.PlayButtonClick();
    }

    public void OnCapslockPressed()
    {
        // Only the letters shown on the keys change; KeyValue sends its shown text, so later
        // presses type in the new case.
        isCapsLocked = !isCapsLocked;
        
        capsLockImage.sprite = isCapsLocked ? capsLockOnSprite : capsLockOffSprite;

        foreach (var keyValue in keyValues)
        {
            keyValue.ToggleUpperCase(isCapsLocked);
        }
        if (SoundManager.instance != null)
            SoundManager.instance.PlayButtonClick();
    }

    public void OnBackSpacePressed()
    {
        if (isPassCode)
        {
            // On an empty field nothing is removed, but the click sound below still plays.
            if (passCodeInput.text.Length > 0)
            {
                passCodeInput.text = passCodeInput.text.Substring(0, passCodeInput.text.Length - 1);
            }
        }
        else
        {
            if (passwordInput.text.Length > 0)
            {
                passwordInput.text = passwordInput.text.Substring(0, passwordInput.text.Length - 1);
            }
        }
        if (SoundManager.instance != null)
            SoundManager.instance.PlayButtonClick();
    }
}
