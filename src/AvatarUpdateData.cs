using UnityEngine;

/// <summary>
/// One avatar pose packet ("$Udp.av"), as AvatarUpdate sends it for the local pilot
/// (AvatarUpdate._myAvatarData) and parses it for a remote one. The hand blocks keep the packet's
/// order: headLocalPosition/headRotation carry the hand of settings bit 1 (shown as the avatar's
/// right hand) and leftLocalPosition/leftRotation the hand of bit 2 (its left hand).
/// </summary>
public class AvatarUpdateData
{
    public int packetNumber;
    public Vector3 headPosition;
    public Vector3 headLocalPosition;
    public Quaternion headRotation = Quaternion.identity;
    public Vector3 leftLocalPosition;
    public Quaternion leftRotation = Quaternion.identity;
    // Bit 1 and bit 2 mark which hand blocks are valid.
    public int settings;
    // The controller model the sender holds.
    public HeadsetModel avatarMode;
    // The sender's frame rate.
    public float rpm;
    public float bodyAngleX;
    public float bodyAngleY;
    public Vector3 fbRotation;
    public Vector3 fbPosition;
    public Vector3 fbCamPos;

    // Not carried by the packet: the hand whose pointer line is shown (1 = right), the line's end
    // point and the weapon glow of the avatar.
    public int primeLine;
    public Vector3 avatarLinePos;
    public float alpha;
}
