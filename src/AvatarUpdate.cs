/*
 * Packs the local player's head, hands, body and camera pose into a fixed 134-byte array, sends it
 * as an extension command, and decodes the same layout from incoming packets into the matching
 * remote avatar. SendUpdateAvatarPackets writes the fields in order with the SetBA overloads,
 * stores what it sent in the static _myAvatarData and raises onAvatarUpdate. ParsePackatData reads
 * the fields back at the same offsets, so any change to the writer's order or sizes must be made
 * in the reader and in BYTE_ARRAY_SIZE too. The constructor also hooks seat events so avatars are
 * created or removed as pilots join and leave.
 */
using System;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Util;
using UnityEngine;

public class AvatarUpdate
{
  /// <summary>
  /// The handlers go onto static events, so each new instance adds another set of subscriptions
  /// that outlives the instance.
  /// </summary>
  public AvatarUpdate()
  {
        SmartfoxManager.onAddPilot += LeftAvatar;
        SmartfoxManager.onAddPlane += RightAvatar;
        SmartfoxManager.onPilotLeaveLeft += LeftPilotLeave;
  }

    /// <summary>
    /// When the left pilot leaves, this client either re-initialises the left avatar under id -1
    /// with style 0 (when the dummy flag is 1) or removes the custom avatar stored under id -1.
    /// </summary>
    void LeftPilotLeave()
    {
        if(SmartfoxManager.LeftPilotDummy == 1) { // I am left pilot
            AvatarManager.Instance.InIt(-1, 0, true, GameManager.isVRPlayer);
        } else
        {
            AvatarManager.Instance.RemoveCustomAvatar(-1);
        }
    }

    /// <summary>
    /// Creates the left-seat avatar for a joining pilot; the call is skipped when the name is
    /// empty.
    /// </summary>
    public void LeftAvatar(int userId, string playerName,int avatarStyle,int seat)
    {
        Debug.Log("avatar left "+userId);
        if (playerName != "")
            AvatarManager.Instance.InIt(userId, avatarStyle, true, seat);
    }

    /// <summary>
    /// Same as LeftAvatar but passes false, so the avatar is created on the right side.
    /// </summary>
    public void RightAvatar(int userId, string playerName, int avatarStyle,int seat)
    {
        Debug.Log("avatar right " + userId);
        if (playerName != "")
            AvatarManager.Instance.InIt(userId, avatarStyle, false, seat);
    }

    /// <summary>
    /// The empty default delegate lets onAvatarUpdate be raised with no subscribers without a null
    /// check.
    /// </summary>
    public static event Action onAvatarUpdate = delegate { };
    /// <summary>
    /// Snapshot of the last packet this client sent, shared through the static field and refreshed
    /// just before onAvatarUpdate fires.
    /// </summary>
    public static AvatarUpdateData _myAvatarData = new AvatarUpdateData();

    /// <summary>
    /// Sum of the layout: 2 uints (8) + head 12 + two hands of 28 each (56) + settings and mode (8)
    /// + fps 4 + rotation 12 + mouse 8 + 2 single bytes + body 12 + camera 12 = 134.
    /// </summary>
    private const int BYTE_ARRAY_SIZE = 134;

    /// <summary>
    /// Builds the packet, sends it, then caches and announces it; nothing is sent until the room
    /// has been joined for at least 1 unit of roomJoinTime.
    /// </summary>
    public void SendUpdateAvatarPackets(int userId, Vector3 bodyPosition, Vector3 _cameraPosition, Vector3 headPosition, Transform leftHand, Transform rightHand, Vector3 screenUVPos, float fps, HeadsetModel avatarMode, Vector3 rotation, bool isFlying)
    {

        if(SmartfoxManager.instance.roomJoinTime < 1)
            return;

        byte[] byteArray = new byte[BYTE_ARRAY_SIZE];
        
        Vector3 leftHandPosition = Vector3.zero;
        Quaternion leftHandRotation = Quaternion.identity;

        Vector3 rightHandPosition = Vector3.zero;
        Quaternion rightHandRotation = Quaternion.identity;

        // Bit flags for which hands were present: 1 for the left, 2 for the right, so both hands
        // give 3 and none gives 0; a missing hand is still written as zero position and identity
        // rotation.
        int settings = 0;

        if (leftHand != null)
        {
            leftHandPosition = leftHand.localPosition;
            leftHandRotation = leftHand.rotation;

            settings = settings | 1;
        }

        if (rightHand != null)
        {
            rightHandPosition = rightHand.localPosition;
            rightHandRotation = rightHand.rotation;

            settings = settings | 2;
        }

        int index = 0;

        // The packet number is always 2 here; the receiver stores it as is.
        int packetNumber = 2;

        // Never set from input in this method, so the two body-angle slots always carry zeros.
        Vector2 mousePos = Vector2.zero;

        // Offsets: id at 0, packet number at 4, head at 8, left hand at 20, right hand at 48,
        // settings at 76, mode at 80, fps at 84, rotation at 88, mouse at 100, version byte at
        // 108, flying byte at 109, body at 110, camera at 122.
        SetBA((uint)userId, byteArray, ref index);
        SetBA((uint)packetNumber, byteArray, ref index);

        // pack position, rotation, scale evenly spaced through BA
        SetBA(headPosition.x, byteArray, ref index);
        SetBA(headPosition.y, byteArray, ref index);
        SetBA(headPosition.z, byteArray, ref index);

        // Each hand sends its local position but its world rotation.
        SetBA(leftHandPosition.x, byteArray, ref index);
        SetBA(leftHandPosition.y, byteArray, ref index);
        SetBA(leftHandPosition.z, byteArray, ref index);
        SetBA(leftHandRotation.x, byteArray, ref index);
        SetBA(leftHandRotation.y, byteArray, ref index);
        SetBA(leftHandRotation.z, byteArray, ref index);
        SetBA(leftHandRotation.w, byteArray, ref index);

        SetBA(rightHandPosition.x, byteArray, ref index);
        SetBA(rightHandPosition.y, byteArray, ref index);
        SetBA(rightHandPosition.z, byteArray, ref index);
        SetBA(rightHandRotation.x, byteArray, ref index);
        SetBA(rightHandRotation.y, byteArray, ref index);
        SetBA(rightHandRotation.z, byteArray, ref index);
        SetBA(rightHandRotation.w, byteArray, ref index);

        SetBA((uint)settings, byteArray, ref index);
        SetBA((uint)avatarMode, byteArray, ref index);

        SetBA(fps, byteArray, ref index);
        
        SetBA(rotation.x, byteArray, ref index);
        SetBA(rotation.y, byteArray, ref index);
        SetBA(rotation.z, byteArray, ref index);

        SetBA(mousePos.x, byteArray, ref index);
        SetBA(mousePos.y, byteArray, ref index);

        // Only the major part of the SmartFox client version fits in one byte; the reader skips
        // this byte and the next.
        byteArray[index++] = (byte)new Version(SmartfoxManager.instance.sfs.Version).Major;
        byteArray[index++] = (byte)((isFlying) ? 1 : 0);

        // With this XR type, zeros are sent as the camera position in place of the real one.
        if (XRManager.xrType == XRType.OPENXR_8ARE)
        {
            _cameraPosition = Vector3.zero;
        }
        SetBA(bodyPosition.x, byteArray, ref index);
        SetBA(bodyPosition.y, byteArray, ref index);
        SetBA(bodyPosition.z, byteArray, ref index);
        SetBA(_cameraPosition.x, byteArray, ref index);
        SetBA(_cameraPosition.y, byteArray, ref index);
        SetBA(_cameraPosition.z, byteArray, ref index);


        ISFSObject bytes = new SFSObject();

        ByteArray SendBA = new ByteArray(byteArray);

        bytes.PutByteArray("da", SendBA);

        // The third argument is the UDP-initialised flag from the manager.
        SmartfoxManager.instance.sendExtensionCommand("$Udp.av", bytes, SmartfoxManager.instance.udpIntialized);

        // cache those
        _myAvatarData.headPosition = headPosition;
        _myAvatarData.settings = settings;
        _myAvatarData.avatarMode = avatarMode;
        _myAvatarData.packetNumber = packetNumber;

        // Left-hand data goes into the head-local fields and right-hand data into the left fields,
        // the same slots ParsePackatData fills from a remote packet.
        _myAvatarData.headLocalPosition = leftHandPosition;
        _myAvatarData.headRotation = leftHandRotation;

        _myAvatarData.leftLocalPosition = rightHandPosition;
        _myAvatarData.leftRotation = rightHandRotation;

        _myAvatarData.rpm = fps;
        _myAvatarData.bodyAngleX = mousePos.x;
        _myAvatarData.bodyAngleY = mousePos.y;
        _myAvatarData.fbRotation = rotation;

        _myAvatarData.fbPosition = bodyPosition;
        _myAvatarData.fbCamPos = _cameraPosition;

        onAvatarUpdate();
    }

    /// <summary>
    /// Writes the 4 bytes of the float in the machine's byte order and moves index past them; the
    /// reader uses BitConverter too, so both ends must share that order.
    /// </summary>
    void SetBA(float val, byte[] bArray,ref int index)
    {
        var data = BitConverter.GetBytes(val);
        Buffer.BlockCopy(data, 0, bArray, index, 4);
        index += 4;
    }

    /// <summary>
    /// Same as the float overload but writes 8 bytes.
    /// </summary>
    void SetBA(ulong val, byte[] bArray, ref int index)
    {
        var data = BitConverter.GetBytes(val);
        Buffer.BlockCopy(data, 0, bArray, index, 8);
        index += 8;
    }

    void SetBA(uint val, byte[] bArray, ref int index)
    {
        var data = BitConverter.GetBytes(val);
        Buffer.BlockCopy(data, 0, bArray, index, 4);
        index += 4;
    }

    /// <summary>
    /// Takes the raw bytes from the "da" key of an incoming object and decodes them in place.
    /// </summary>
    public void OnUserUdpUpdateAvatar(ISFSObject d)
    {
        byte[] datain = d.GetByteArray("da").Bytes;
        ParsePackatData(ref datain);
    }

    /// <summary>
    /// Reads the layout written by SendUpdateAvatarPackets. BitConverter throws if fewer than 4
    /// bytes remain at a read, so the array must hold the full 134 bytes.
    /// </summary>
    public void ParsePackatData(ref byte[] d)
    {
        int index = 0;

        int avaterCuid = 0;
        index = 0;
        // The sender wrote the id as a uint; reading the same 4 bytes as Int32 gives the same
        // value for ids up to int.MaxValue.
        avaterCuid = BitConverter.ToInt32(d, index);
        index += 4;

        var avatar = AvatarManager.Instance.FinduserDataByCrew(avaterCuid);

        // Packets for an unknown avatar or one not yet initialised are dropped without reading
        // past the id.
        if (avatar != null) {

            if (avatar.isInitialized) {
                int packetNumber = BitConverter.ToInt32(d, index);
                index += 4;

                Vector3 headPos = Vector3.zero;

                headPos.x = BitConverter.ToSingle(d, index);
                index += 4;
                headPos.y = BitConverter.ToSingle(d, index);
                index += 4;
                headPos.z = BitConverter.ToSingle(d, index);
                index += 4;

                avatar.avatarUpdate.headPosition = headPos;


                // This block holds the sender's left hand, stored below in the head-local fields.
                Vector3 headLocalPos = Vector3.zero;

                headLocalPos.x = BitConverter.ToSingle(d, index);
                index += 4;
                headLocalPos.y = BitConverter.ToSingle(d, index);
                index += 4;
                headLocalPos.z = BitConverter.ToSingle(d, index);
                index += 4;

                Quaternion headLocalRot = new Quaternion();
                headLocalRot.x = BitConverter.ToSingle(d, index);
                index += 4;
                headLocalRot.y = BitConverter.ToSingle(d, index);
                index += 4;
                headLocalRot.z = BitConverter.ToSingle(d, index);
                index += 4;
                headLocalRot.w = BitConverter.ToSingle(d, index);
                index += 4;


                // This block holds the sender's right hand, stored below in the left-hand fields.
                Vector3 LeftHandPos = Vector3.zero;

                LeftHandPos.x = BitConverter.ToSingle(d, index);
                index += 4;
                LeftHandPos.y = BitConverter.ToSingle(d, index);
                index += 4;
                LeftHandPos.z = BitConverter.ToSingle(d, index);
                index += 4;



                Quaternion LeftHandRot = new Quaternion();
                LeftHandRot.x = BitConverter.ToSingle(d, index);
                index += 4;
                LeftHandRot.y = BitConverter.ToSingle(d, index);
                index += 4;
                LeftHandRot.z = BitConverter.ToSingle(d, index);
                index += 4;
                LeftHandRot.w = BitConverter.ToSingle(d, index);
                index += 4;

                int settings = BitConverter.ToInt32(d, index);
                index += 4;

                HeadsetModel avatarMode = (HeadsetModel)BitConverter.ToInt32(d, index);
                index += 4;

                avatar.avatarUpdate.headLocalPosition = headLocalPos;
                avatar.avatarUpdate.headRotation = headLocalRot;

                avatar.avatarUpdate.leftLocalPosition = LeftHandPos;
                avatar.avatarUpdate.leftRotation = LeftHandRot;

                avatar.avatarUpdate.settings = settings;
                avatar.avatarUpdate.avatarMode = avatarMode;
                avatar.avatarUpdate.packetNumber = packetNumber;

                float rpm = BitConverter.ToSingle(d, index);
                index += 4;

                avatar.avatarUpdate.rpm = rpm;

                // The fps field is passed on as rpm to the game state for whichever seat the
                // avatar sits in.
                if (avatar.left)
                {
                    GameStateManager.instace.UpdateLeftSnlRpm(rpm);
                }
                else
                {
                    GameStateManager.instace.UpdateRightSnlRpm(rpm);
                }

                Vector3 bodyRotation = Vector3.zero;

                bodyRotation.x = BitConverter.ToSingle(d, index);
                index += 4;
                bodyRotation.y = BitConverter.ToSingle(d, index);
                index += 4;
                bodyRotation.z = BitConverter.ToSingle(d, index);
                index += 4;

                // These hold the sender's mouse position, which SendUpdateAvatarPackets always
                // writes as zero.
                float bodyAngleX = BitConverter.ToSingle(d, index);
                index += 4;
                float bodyAngleY = BitConverter.ToSingle(d, index);
                index += 4;

                avatar.avatarUpdate.bodyAngleX = bodyAngleX;
                avatar.avatarUpdate.bodyAngleY = bodyAngleY;
                avatar.avatarUpdate.fbRotation = bodyRotation;

                //skip version
                index ++;
                //skip is flying
                index++;

                // Offsets 108 and 109 were skipped above, so reading resumes at 110 with the body
                // position.
                Vector3 _avatarBodyPosition = Vector3.zero;
                _avatarBodyPosition.x = BitConverter.ToSingle(d, index);
                index += 4;
                _avatarBodyPosition.y = BitConverter.ToSingle(d, index);
                index += 4;
                _avatarBodyPosition.z = BitConverter.ToSingle(d, index);
                index += 4;

                Vector3 _camerPos = Vector3.zero;
                _camerPos.x = BitConverter.ToSingle(d, index);
                index += 4;
                _camerPos.y = BitConverter.ToSingle(d, index);
                index += 4;
                _camerPos.z = BitConverter.ToSingle(d, index);
                index += 4;

                // The received height is replaced by this client's camera height, so only x and z
                // come from the sender.
                _avatarBodyPosition.y = CameraController.Instance.transform.position.y;
                avatar.avatarUpdate.fbPosition = _avatarBodyPosition;
                avatar.avatarUpdate.fbCamPos = _camerPos;

                // Called once after every field is written, so listeners see a complete update.
                avatar.OnDataChanged();

                
            }
        }
    }
}
