/*
 * Each frame shows a clutch indicator only while its force exceeds 0.1; index 0 drives the right
 * one.
 */
using UnityEngine;

public class ClutchDisplay : MonoBehaviour
{
    public GameObject leftClutch;
    public GameObject rightClutch;
    private void Update()
    {
        rightClutch.SetActive(XRManager.Instance.clutchForces[0] >0.1f);
        leftClutch.SetActive(XRManager.Instance.clutchForces[1] > 0.1f);
    }
}
