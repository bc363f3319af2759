using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Per-user state; handlers subscribe through onDataChanged and onUserCleared.
/// </summary>
public class UserData
{
    public int uId;
    public int cId;
    public bool left;

    public int avatarType;
    /// <summary>
    /// Set once AvatarManager has created this user's avatar; AvatarUpdate applies pose packets
    /// only from then on.
    /// </summary>
    public bool isInitialized;

    public void Clear()
    {
        onUserCleared();
    }

    public void OnDataChanged()
    {
        onDataChanged(this);
    }

    /// <summary>
    /// Empty delegates allow raising these events without null checks.
    /// </summary>
    public event Action<UserData> onDataChanged = delegate { };
    public UserDataPara dataPara = new UserDataPara();
    /// <summary>
    /// The user's last avatar pose packet ("$Udp.av"), as AvatarUpdate parses it.
    /// </summary>
    public AvatarUpdateData avatarUpdate = new AvatarUpdateData();

    public event Action onUserCleared = delegate { };
    public bool onlyMainAvatar = true;
}

public class UserDataPara
{
    public int scene;
    public Vector3 posLocal;
    public Vector3 headRelativePos;
    public Vector3 headRelativeRot;
    public Vector3 rightHandPos;
    public Quaternion rightHandRot;
    public Vector3 leftHandPos;
    public Quaternion leftHandRot;
    public int voiceAmplitudeInt;
    public HeadsetModel currentRightController;
    public float waveTime;
    public Vector3 forward;
    public float prefabId;
    public float m_AvatarMainMaterialId;
}
