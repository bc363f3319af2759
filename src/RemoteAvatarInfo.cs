/*
 * Data for one remote avatar: user id, side, avatar objects, world and local pose, seat, line and
 * active flag, with no behaviour.
 */
using UnityEngine;

public class RemoteAvatarInfo
{
    public int userId;
    public bool isLeft;
    public CustomAvatar avatar;
    public GameObject avatarObject;
    public Vector3 position;
    public Vector3 localPosition;
    public Quaternion rotation;
    public int seat;
    public Quaternion localRotation;
    public RemoteAvatarLine avatarLine;
    public bool isActive;
}
