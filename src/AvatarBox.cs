using UnityEngine;
// this scripts added to the pilot's box in the cocpit, behind the base camera
public class AvatarBox : MonoBehaviour
{
    // Left and right seat position , the position of pilots

    // Not using at the moment fixed position of the pilots
    public Transform leftSeatPos;
    public Transform rightSeatPos;
    // Remote Custom Avatar for left and right pilot
    CustomAvatar remoteLeftAvatar;
    CustomAvatar remoteRightAvatar;
    // the local custom avatar
    CustomAvatar localAvatar;
    // The Avatar prefabs, selected by the avatar index
    public CustomAvatar remoteCustomAvatarPrefab;
    public CustomAvatar remoteCustomAvatarPrefab2;
    public CustomAvatar remoteCustomAvatarPrefab3;

    void Awake()
    {
        AvatarManager.Instance.onRightFound += OnRightCustomAvatarJoined;
        AvatarManager.Instance.onLeftFound += OnLeftCustomAvatarJoined;
        if (!GameManager.isTrial)
        {
            // The local avatar is added first and put in a seat slot, so the join calls below
            // replace it when a remote user already holds that seat.
            AddLocalCustomAvatar(GameManager.iAmLeft);
        }
        // Pilots who joined before this object existed get their avatars here, since no join event
        // will fire for them.
        OnLeftCustomAvatarJoined();
        OnRightCustomAvatarJoined();

    }
    private void OnDestroy()
    {
        AvatarUpdate.onAvatarUpdate -= OnLocalCustomAvatarCreated;
    }
    // If the Right seat pilot leaves, the Avatar is destroyed. 
    void RemoveRightPilotAvatar()
    {
        if (remoteRightAvatar != null)
        {
            Object.Destroy(remoteRightAvatar.gameObject);
            remoteRightAvatar = null;
        }
    }
    // If the left seat pilot leaves, the Avatar is destroyed.
    void RemoveLeftPilotAvatar()
    {
        if (remoteLeftAvatar != null)
        {
            Object.Destroy(remoteLeftAvatar.gameObject);
            remoteLeftAvatar = null;
        }
    }
    // left seat pilot joins
    public void OnLeftCustomAvatarJoined()
    {
        if (AvatarManager.Instance.leftUser != null)
        {
            if (remoteLeftAvatar != null)
            {
                Object.Destroy(remoteLeftAvatar.gameObject);
            }
            UserData leftPilot = AvatarManager.Instance.leftUser;
            remoteLeftAvatar = Object.Instantiate(setCustomAvatarPrefab(leftPilot.avatarType));
            remoteLeftAvatar.transform.SetParent(this.transform, false);
            remoteLeftAvatar.transform.localPosition = new Vector3(0, 0.43f, -0.302f);
            // Handlers are added on every join and never removed, so repeated joins by the same
            // pilot add duplicate subscriptions.
            leftPilot.onUserCleared += RemoveLeftPilotAvatar;
            leftPilot.onDataChanged += OnRemoteCustonAvatarCreated;
        }
    }
    // left pilot's avatar data received
    public void OnRemoteCustonAvatarCreated(UserData player)
    {
        if (remoteLeftAvatar != null)
            remoteLeftAvatar.SetPlayerParameters(player.avatarUpdate, false);
    }
    // right pilot's avatar data received
    public void OnLocalCustomAvatarCreated(UserData player)
    {
        if (remoteRightAvatar != null)
            remoteRightAvatar.SetPlayerParameters(player.avatarUpdate, false);
    }
    // local custom avatar sent to server
    public void OnLocalCustomAvatarCreated()
    {
        if (localAvatar != null)
            localAvatar.SetPlayerParameters(AvatarUpdate._myAvatarData, false);
    }
    // right seat pilot joins, setup  the avatar
    public void OnRightCustomAvatarJoined()
    {
        if (AvatarManager.Instance.rightUser != null)
        {
            if (remoteRightAvatar != null)
            {
                Object.Destroy(remoteRightAvatar.gameObject);
            }
            UserData rightPilot = AvatarManager.Instance.rightUser;
            remoteRightAvatar = Object.Instantiate(setCustomAvatarPrefab(rightPilot.avatarType));
            remoteRightAvatar.transform.SetParent(this.transform, false);
            remoteRightAvatar.transform.localPosition = new Vector3(0.72f, 0.43f, -0.302f);
            rightPilot.onUserCleared += RemoveRightPilotAvatar;
            rightPilot.onDataChanged += OnLocalCustomAvatarCreated;
        }
    }
    // Local custom apprea in the place, he can fly the aircraft
    public void AddLocalCustomAvatar(bool isLeftSeat)
    {
        if (localAvatar != null)
        {
            Object.Destroy(localAvatar.gameObject);
        }
        localAvatar = null;
        int avatarIndex = GameManager.tiltVideo;
        Debug.Log("AddLocalCustomAvatar" + avatarIndex.ToString());
        localAvatar = Object.Instantiate(setCustomAvatarPrefab(avatarIndex));
        localAvatar.transform.SetParent(this.transform, false);
        if (isLeftSeat)
        {
            localAvatar.transform.localPosition = new Vector3(0, 0.43f, -0.302f);
            // The local avatar also fills the matching remote slot, so remove and join handlers
            // for that seat act on it.
            remoteLeftAvatar = localAvatar;
        }
        else
        {
            localAvatar.transform.localPosition = new Vector3(0.72f, 0.43f, -0.302f);
            remoteRightAvatar = localAvatar;
        }
        AvatarUpdate.onAvatarUpdate += OnLocalCustomAvatarCreated;
    }

    /// <summary>
    /// Avatar indexes outside 0 to 2 fall back to the first prefab.
    /// </summary>
    CustomAvatar setCustomAvatarPrefab(int avatarIndex)
    {
        switch (avatarIndex)
        {
            case 0:
                return remoteCustomAvatarPrefab;
            case 1:
                return remoteCustomAvatarPrefab2;
            case 2:
                return remoteCustomAvatarPrefab3;
        }
        return remoteCustomAvatarPrefab;
    }
}
