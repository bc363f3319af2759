/*
 * Fades a voice-level image in and out with the speaking volume of one seat's pilot. The image
 * starts fully transparent. Start chooses which GameStateManager voice event feeds it, based on
 * the trial flag, the image's seat side and the local player's seat.
 */
using UnityEngine;
using UnityEngine.UI;
// shows the volume of the voice modulation, only for available for the pilots and the local instructor. it is the quad
// below the avatar 

public class VoiceUIAnim : MonoBehaviour
{
    Color newColor;
    Image voiceUIImage;
    [SerializeField]
    bool isLeft;
    void Start()
    {
        voiceUIImage = GetComponent<Image>();
        newColor = voiceUIImage.color;
        newColor.a = 0;
        voiceUIImage.color = newColor;
        // In trial mode the image follows its own side's event. Otherwise the image on the local
        // player's seat follows the local voice event, and the other seat's image follows its
        // side's event.
        if (GameManager.isTrial)
        {
            if (isLeft)
            {
                GameStateManager.instace.LeftVoiceFloatUpdate += ChangeAlpha;
            }
            else
            {
                GameStateManager.instace.RightVoiceFloatUpdate += ChangeAlpha; ;
            }
        }
        else
        {
            if ((isLeft && GameManager.iAmLeft) || (!isLeft && !GameManager.iAmLeft))
            {
                GameStateManager.instace.LocalPlayerVoiceFloatUpdate += ChangeAlpha;
            }
            else
            {
                if (isLeft)
                {
                    GameStateManager.instace.LeftVoiceFloatUpdate += ChangeAlpha;
                }
                else
                {
                    GameStateManager.instace.RightVoiceFloatUpdate += ChangeAlpha; ;
                }
            }
        }
    }

    void ChangeAlpha(float value)
    {
        if (voiceUIImage != null)
        {
            // The volume is scaled by 20 to give the alpha, so a level of 0.05 gives full opacity
            // of 1.0.
            newColor.a = value * 20;
            voiceUIImage.color = newColor;
        }
    }
}
