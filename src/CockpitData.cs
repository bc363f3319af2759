/*
 * Switches on both cockpit cameras at start when HapticsManager reports the player inside the
 * cockpit. It also lets callers show or hide the seat object and both seats together.
 */
using UnityEngine;

public class CockpitData : MonoBehaviour
{
    public DroneSeat seatLeft;
    public DroneSeat seatRight;
    public GameObject seatObject;
    public GameObject cockpit1;
    public GameObject cockpit2;
    public GameObject leftCamera;
    public GameObject rightCamera;

    void Start()
    {
        if (HapticsManager.isInsideCockpit)
        {
            leftCamera.SetActive(true);
            rightCamera.SetActive(true);
        }
    }

    public void SetSeatActive(bool active)
    {
        seatObject.SetActive(active);
        seatLeft.gameObject.SetActive(active);
        seatRight.gameObject.SetActive(active);
    }

}
