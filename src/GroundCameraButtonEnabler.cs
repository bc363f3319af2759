/*
 * Hides the ground camera object at start and shows it each time MissionSelection raises
 * GroundCameraChanged; nothing in this file hides it again.
 */
using UnityEngine;

public class GroundCameraButtonEnabler : MonoBehaviour
{
    [SerializeField]
    private GameObject groundCamera;
    // Start is called before the first frame update
    void Start()
    {
        groundCamera.SetActive(false);
        MissionSelection.GroundCameraChanged += EnableButton;
    }

    private void OnDestroy()
    {
        MissionSelection.GroundCameraChanged -= EnableButton;
    }

    void EnableButton()
    {
        groundCamera.SetActive(true);
    }
    
}
