/*
 * One row of a hand-raise list. It exposes its serial and name texts, a mic button, the mic state
 * and a counter. The caller drives its role, hand and mic icons through the three methods.
 */
using System.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class HandRaiseItem : MonoBehaviour
{
    public TMP_Text SerialNumberText;
    public TMP_Text nameText;
    [SerializeField]
    private Image pilotTypeIcon;
    [SerializeField]
    private Sprite typeObeserver;
    [SerializeField]
    private Sprite typePilot;
    [SerializeField]
    private Sprite typeCrew;
    [SerializeField]
    private Image voiceIcon;
    [SerializeField]
    private Sprite micOnSprite;
    [SerializeField]
    private Sprite micOffSprite;
    [SerializeField]
    private Image handIcon;
    [SerializeField]
    private Sprite handOn;
    [SerializeField]
    private Sprite handOff;
    public Button micButton;
    public bool isMicEnabled;
    public int versionCount;
    /// <summary>
    /// "pilot_observer" shows the crew sprite, "observer" the observer sprite, and "pilot" or
    /// "copilot" the pilot sprite; any other string leaves the current icon unchanged.
    /// </summary>
    public void setPilotTypeIcon(string variable)
    {
        if (variable == "pilot_observer")
        {
            pilotTypeIcon.sprite = typeCrew;
        }
        else if (variable == "observer")
        {
            pilotTypeIcon.sprite = typeObeserver;
        }
        else if (variable == "pilot" || variable == "copilot")
        {
            pilotTypeIcon.sprite = typePilot;
        }
    }
    public void UpdateHandRaiseIcon(bool isOn)
    {
        handIcon.sprite = isOn ? handOn : handOff;
    }
    /// <summary>
    /// Reads the public isMicEnabled field, so the caller sets that field first and then calls this
    /// to redraw the icon.
    /// </summary>
    public void UpdateMicIcon()
    {
        voiceIcon.sprite = isMicEnabled ? micOnSprite : micOffSprite;
    }
}
