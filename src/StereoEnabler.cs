/*
 * When GameManager.airConditioner is set, shows the stereo screen and hides the mono one;
 * otherwise both keep their scene state.
 */
using UnityEngine;

public class StereoEnabler : MonoBehaviour
{
    [SerializeField]
    private GameObject screenStereo;

    [SerializeField]
    private GameObject screenMono;

    private void Start()
    {
        if(GameManager.airConditioner)
        {
            screenStereo.SetActive(true);
            screenMono.SetActive(false);
        }



    }
}
