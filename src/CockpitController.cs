/*
 * Sets the static instance in Awake and clears it in OnDestroy. Start caches the drone mission
 * state from GameStateManager, and the pointer handlers keep isVideoScreenHit true only while the
 * video screen is pressed.
 */
using ixdebex_connect.Communication.Models.VR.Config;
using JsonUI;
using UnityEngine;

public class CockpitController : MonoBehaviour
{
    public RectTransform videoScreen;

    private DroneMissionState droneState;

    public bool isVideoScreenHit;

    public static CockpitController instance;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        droneState = GameStateManager.instace.droneMissionState;
    }

    void OnDestroy()
    {
        instance = null;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnScreenPointerDown()
    {
        isVideoScreenHit = true;
    }

    public void OnScreenPointerUp()
    {
        isVideoScreenHit = false;
    }

}
