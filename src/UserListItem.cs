/*
 * Holds the Text that UserList fills with each user's display name.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserListItem : MonoBehaviour
{
    public Text userName;
}
