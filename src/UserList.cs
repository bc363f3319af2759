/*
 * Lists the users in the current room. Existing users are added in Start, and after that enter and
 * exit events add and remove items keyed by user ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserList : MonoBehaviour
{
    [SerializeField]
    private GameObject userListItemPrefab;
    private Dictionary<int,UserListItem> userListDict = new Dictionary<int,UserListItem>();

    [SerializeField]
    private Transform parentTransform;

    void Start()
    {
        foreach(Sfs2X.Entities.User item in SmartfoxManager.instance.myRoom.UserList){
            AddUser(item.Id, item.GetVariable("us"));
        }
        SmartfoxManager.onUserEnterRoom += OnUserAdded;
        SmartfoxManager.onUserExitRoom += OnUserRemoved;
    }
    private void OnDestroy() {
        SmartfoxManager.onUserEnterRoom -= OnUserAdded;
        SmartfoxManager.onUserExitRoom -= OnUserRemoved;
    }
    private void AddUser(int id, Sfs2X.Entities.Variables.UserVariable value){
        // A user without the "us" variable gets no item, which is why removal checks for the key
        // first.
        if(value != null){
            string userName = value.GetSFSObjectValue().GetUtfString("name");
            // The name "admin" is shown as "Onsite".
            if(userName == "admin"){
                userName = "Onsite";
            }
            GameObject userListItemObj = Instantiate(userListItemPrefab,parentTransform);
            UserListItem userListItem = userListItemObj.GetComponent<UserListItem>();
            userListItem.userName.text = userName;
            // Add throws if the same ID is added twice.
            userListDict.Add(id,userListItem);
        }
    }
    private void OnUserAdded(Sfs2X.Entities.User user)
    { 
        AddUser(user.Id, user.GetVariable("us"));
    }
    private void OnUserRemoved(Sfs2X.Entities.User user)
    { 
        if(userListDict.ContainsKey(user.Id))
        {
            Destroy(userListDict[user.Id].gameObject);
            userListDict.Remove(user.Id);
        }
    }
}
