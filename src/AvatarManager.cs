/*
 * Keeps the cockpit avatar models in line with seat changes from the server. Each "crewseatupdate"
 * message either removes a user's avatar (seat "0") or records the left or right pilot and calls
 * InIt. InIt instantiates one of three prefabs under avatarRoot and tracks it in
 * remoteCustomAvatars beside the user's entry in uidToUsersData. Pose data reaches the avatar
 * through the UserData onDataChanged event. AddLocalCustomAvatar builds a separate local avatar
 * from avatarSeat.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine;

public class AvatarManager : MonoBehaviour
{
    public static AvatarManager Instance;

    [SerializeField]
    GameObject avatarRoot;

    public CustomAvatar remoteCustomAvatarPrefab;

    public CustomAvatar remoteCustomAvatarPrefab2;

    public CustomAvatar remoteCustomAvatarPrefab3;

    public static CustomAvatar leftCustomAvatar;
    CustomAvatar localCustomAvatar;

    public event Action onLeftFound = delegate { };
    public event Action onRightFound = delegate { };

    public UserData leftUser;
    public UserData rightUser;

    void Awake()
    {
        Instance = this;

        // Added in Awake and removed in OnDestroy, so the handler lives as long as this component.
        Network.MessageDispatcher.Instance.AddMessageListener("crewseatupdate", OnSeatChanged);
    }
    void OnDestroy() => Network.MessageDispatcher.Instance.RemoveMessageListener("crewseatupdate", OnSeatChanged);

    void OnSeatChanged(BaseEvent evt)
    {
        // The payload sits under the "data" key of the event parameters and carries seat, sId,
        // avatarId and name.
        SFSObject obj = (SFSObject)((IDictionary<string, object>)evt.Params)["data"];
        string seat = obj.GetUtfString("seat");
        int uId = obj.GetInt("sId");
        int avatarId = obj.GetInt("avatarId");

        string userName = obj.GetUtfString("name");


        // Seat "0" means the user left. The emptied seat is found by matching uId against the
        // stored left and right pilot IDs, and that seat's nick is cleared and announced again
        // with an empty name.
        if (seat == "0")
        {
            Instance.RemoveCustomAvatar(uId);
            if (GameManager.leftHandPilot == uId)
            {
                GameManager.currentPilotNick = "";
                SmartfoxManager.instance.OnAddPilot(uId, "", avatarId, GameManager.isVRPlayer);
            }
            else if (GameManager.rightHandPilot == uId)
            {
                GameManager.currentPco_pilotNick = "";
                SmartfoxManager.instance.OnAddPlane(uId, "", avatarId, GameManager.isVRPlayer);
            }
        }
        else
        {
            // Seat values other than "0", "LEFT" or "RIGHT" are ignored.
            if (seat == "LEFT")
            {
                GameManager.currentPilotNick = userName;
                GameManager.leftHandPilot = uId;
                SmartfoxManager.instance.OnAddPilot(uId, userName, avatarId, GameManager.isVRPlayer);
                InIt(uId, avatarId, true, GameManager.isVRPlayer);
            }
            else if (seat == "RIGHT")
            {
                GameManager.currentPco_pilotNick = userName;
                GameManager.rightHandPilot = uId;
                SmartfoxManager.instance.OnAddPlane(uId, userName, avatarId, GameManager.isVRPlayer);
                InIt(uId, avatarId, false, GameManager.isVRPlayer);
            }
        }
    }
    public void AddLocalCustomAvatar()
    {
        if (!GameManager.isPilotActiveType && !GameManager.isVRMode)
        {
            return;
        }

        // Seat "0" removes any existing local avatar and stops.
        if (avatarSeat == "0")
        {
            if (localCustomAvatar != null)
            {
                Destroy(localCustomAvatar.gameObject);
            }

            localCustomAvatar = null;
            return;
        }

        if (localCustomAvatar != null)
        {
            Destroy(localCustomAvatar.gameObject);
        }

        localCustomAvatar = null;

        // GameManager.tiltVideo picks the prefab: 0, 1 and 2 map to the three prefabs in order.
        int avatarSelect = GameManager.tiltVideo;

        Debug.Log("AddLocalCustomAvatar" + avatarSelect);

        switch (avatarSelect)
        {
            case 0:
                localCustomAvatar = Instantiate(remoteCustomAvatarPrefab);
                break;
            case 1:
                localCustomAvatar = Instantiate(remoteCustomAvatarPrefab2);
                break;
            case 2:
                localCustomAvatar = Instantiate(remoteCustomAvatarPrefab3);
                break;
        }

        // worldPositionStays is false, so the local positions set below are offsets from
        // avatarRoot.
        localCustomAvatar.transform.SetParent(avatarRoot.transform, false);
        // Any avatarSeat other than "LEFT" that passed the "0" check gets the right-hand offset of
        // 0.72 along x.
        if (avatarSeat == "LEFT")
        {
            localCustomAvatar.transform.localPosition = new Vector3(0f, 0.43f, -0.302f);
        }
        else
        {
            localCustomAvatar.transform.localPosition = new Vector3(0.72f, 0.43f, -0.302f);
        }


    }

    public void InIt(int uId, int selectAvatar, bool isLeft, int xrType)
    {
        Debug.Log("remote id " + uId + " " + selectAvatar);

        if (SmartfoxManager.instance.myRoom == null)
        {
            return;
        }

        // newUser ends up true when an entry for uId already exists. Only a missing entry gets a
        // fresh UserData, whose avatarType comes from selectAvatar.
        UserData userData = FinduserDataByCrew(uId);
        bool newUser = false;
        if (userData == null)
        {
            userData = new UserData();
            userData.avatarType = selectAvatar;
        }
        else
        {
            newUser = true;
        }

        userData.uId = uId;

        userData.left = isLeft;

        Debug.Log("remote userid  " + userData.uId);


        // Any earlier avatar for this uId is destroyed first, so seating the same user again
        // leaves only one model.
        if (remoteCustomAvatars.ContainsKey(userData.uId) && remoteCustomAvatars[userData.uId] != null)
        {
            Destroy(remoteCustomAvatars[userData.uId].gameObject);
        }

        switch (selectAvatar)
        {
            case 0:
                remoteCustomAvatars[userData.uId] = Instantiate(remoteCustomAvatarPrefab);
                break;
            case 1:
                remoteCustomAvatars[userData.uId] = Instantiate(remoteCustomAvatarPrefab2);
                break;
            case 2:
                remoteCustomAvatars[userData.uId] = Instantiate(remoteCustomAvatarPrefab3);
                break;
        }

        // Adding and subscribing only for a fresh entry avoids a duplicate-key exception from Add
        // and a second OnDataChanged handler on the same UserData.
        if (!newUser)
        {
            uidToUsersData.Add(uId, userData);
            userData.onDataChanged += OnDataChanged;
        }

        remoteCustomAvatars[userData.uId].transform.SetParent(avatarRoot.transform, false);

        // Placement happens only with cockpitViewFlag set. In AR the avatars sit at x = -0.72 or
        // 0.72 with no height offset, and an xrType of 2 skips placement. Outside AR they use the
        // local avatar's offsets.
        if (GameManager.cockpitViewFlag)
        {
            if (XRManager.xrType == XRType.AR)
            {
                if (xrType != 2)
                {
                    if (isLeft)
                    {
                        remoteCustomAvatars[userData.uId].transform.localPosition = new Vector3(-0.72f, 0, 0);
                        // The static leftCustomAvatar points at the left avatar only when one of
                        // these branches places it.
                        leftCustomAvatar = remoteCustomAvatars[userData.uId];
                    }

                    else
                    {
                        remoteCustomAvatars[userData.uId].transform.localPosition = new Vector3(0.72f, 0, 0);
                    }
                }
            }
            else
            {
                if (isLeft)
                {
                    remoteCustomAvatars[userData.uId].transform.localPosition = new Vector3(0f, 0.43f, -0.302f);
                    leftCustomAvatar = remoteCustomAvatars[userData.uId];


                }
                else
                {
                    remoteCustomAvatars[userData.uId].transform.localPosition = new Vector3(0.72f, 0.43f, -0.302f);
                }
            }

        }

        // The avatar is activated and marked initialized only after parenting and placement. After
        // that the seat's user is stored and its found event is raised.
        remoteCustomAvatars[userData.uId].gameObject.SetActive(true);
        userData.isInitialized = true;

        if (isLeft)
        {
            leftUser = userData;
            onLeftFound();
        }

        else
        {
            rightUser = userData;
            onRightFound();
        }


    }

    /// <summary>
    /// Pushes the user's latest avatarUpdate packet to that avatar and tells it whether the session
    /// is AR.
    /// </summary>
    private void OnDataChanged(UserData userData)
    {
        if (remoteCustomAvatars.ContainsKey(userData.uId))
        {
            remoteCustomAvatars[userData.uId].SetPlayerParameters(userData.avatarUpdate,XRManager.xrType == XRType.AR);
        }
    }


    /// <summary>
    /// An unknown uId changes nothing. Otherwise the avatar is destroyed, Clear raises the user's
    /// onUserCleared event, the seat field that matches userData.left is emptied, and the entry is
    /// dropped.
    /// </summary>
    public void RemoveCustomAvatar(int uId)
    {
        UserData userData = new UserData();
        if (uidToUsersData.TryGetValue(uId, out userData))
        {
            if (remoteCustomAvatars.ContainsKey(uId))
            {
                Destroy(remoteCustomAvatars[uId].gameObject);
                remoteCustomAvatars.Remove(uId);
            }

            userData.Clear();

            if (userData.left)
            {
                leftUser = null;
            }
            else
            {
                rightUser = null;
            }

            uidToUsersData.Remove(uId);
        }

    }

    public void SetVisible(bool status)
    {
        avatarRoot.SetActive(status);
    }

    public void ClearAvatarData()
    {
        // Keys are copied first because RemoveCustomAvatar deletes from uidToUsersData, and
        // changing a dictionary while enumerating it throws InvalidOperationException.
        List<int> removeList = new List<int>();
        foreach (KeyValuePair<int, UserData> entry in uidToUsersData)
        {
            removeList.Add(entry.Key);
        }

        foreach (int uId in removeList)
        {
            RemoveCustomAvatar(uId);
        }
    }

    public UserData FinduserDataByCrew(int crewId)
    {
        UserData userData = new UserData();
        if (uidToUsersData.TryGetValue(crewId, out userData))
        {
            return userData;
        }

        return null;
    }

    protected Dictionary<int, UserData> uidToUsersData = new Dictionary<int, UserData>();
    protected Dictionary<int, CustomAvatar> remoteCustomAvatars = new Dictionary<int, CustomAvatar>();

    /// <summary>
    /// Read by AddLocalCustomAvatar: "0" means no local avatar, "LEFT" means the left offset, and
    /// anything else means the right.
    /// </summary>
    public string avatarSeat = "";

    public void SetPilotObjectRotation()
    {
    }
}
