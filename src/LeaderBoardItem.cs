/*
 * UI references for one leaderboard row: rank, avatar, name, time, score, date, status.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LeaderBoardItem : MonoBehaviour
{
    public TMP_Text rank;
    public Image avatar;
    public TMP_Text nickName;
    public TMP_Text time;
    public TMP_Text score;
    public TMP_Text date;
    public TMP_Text status;
}
