/*
 * Holds the button, name label and room id of one list entry.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameListItem : MonoBehaviour
{

    public Button button;
    public Text nameLabel;
    public int roomId;
}
