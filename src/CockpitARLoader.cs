using ixdebex_connect.Communication.Models.VR.Config;
using UnityEngine;

/// <summary>
/// Shows the camera tilt object only when tilt is enabled.
/// </summary>
public class CockpitARLoader : MonoBehaviour
{
    public GameObject cameraTilt;
    // Start is called before the first frame update
    void Start()
    {
        cameraTilt.SetActive(CockpitObjectLoader.isTiltEnabled);
    }
}
