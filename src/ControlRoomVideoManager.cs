/*
 * Holds a serialized video player prefab reference, while its Start and Update methods do nothing.
 */
using UnityEngine;

public class ControlRoomVideoManager : MonoBehaviour
{
    [SerializeField] private GameObject videoPlayerPrefab;

    private void Start()
    {
    }

    private void Update()
    {
    }
}
