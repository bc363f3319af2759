/*
 * Sets the mute flag on whichever DissonanceComms voice component is found in the scene.
 */
using UnityEngine;
using UnityEngine.Audio;
using Dissonance;

public class MuteAudioHandler : MonoBehaviour
{


    // Start is called before the first frame update
    void Start()
    {

    }

    void Update()
    {

    }

    public void muteAudioInput(bool mute)
    {

        Debug.Log("mic mute" + mute);
        // The scene is searched on every call. If no DissonanceComms is found, nothing happens.
        DissonanceComms dissoComms = UnityEngine.Object.FindObjectOfType<DissonanceComms>();
        if (dissoComms != null)
            dissoComms.IsMuted = mute;
       
    }

}
