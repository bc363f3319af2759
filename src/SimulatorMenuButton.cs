/*
 * Holds location, course and mission text fields and an integer ButtonId.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimulatorMenuButton : MonoBehaviour
{
    public Text locationText;

    public Text courseNameText;

    public Text missionNameText;

    public int ButtonId;
}
