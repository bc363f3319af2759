/*
 * Holds scene references for scree360, avatarBase360, sphereParent and sphereParentX.
 */
using UnityEngine;

public class GunnerData : MonoBehaviour
{
    public GameObject scree360;
    public Transform avatarBase360;
    public Transform sphereParent;
    public Transform sphereParentX;
}
