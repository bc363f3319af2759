/*
 * UI references for one last-race row; LastRaceDisplay leaves avatar unset.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LastRaceItem : MonoBehaviour
{
    public TMP_Text rank;
    public Image avatar;
    public TMP_Text nickName;
    public TMP_Text rings;
    public TMP_Text time;
}
