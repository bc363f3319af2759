/*
 * Menu row for one step group. It shows a one-based serial and the group's name, and its start
 * button calls back with the row's index.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StepGroupMenuItem : MonoBehaviour
{
    [SerializeField]
    TMP_Text serialNoText;
    [SerializeField]
    TMP_Text itemText;
    [SerializeField]
    Button startButton;

    [SerializeField]
    TMP_Text buttonText;

    int index;

    // Start is called before the first frame update
    void Start()
    {        
    }

    public void Load(int index, string itemName, int status, Action<int> callback) {
        this.index = index;

        // Index 0 is shown as "1".
        serialNoText.text = (index + 1) + "";
        itemText.text = itemName;
        // The lambda reads this.index when clicked, so it reports the index from the latest Load.
        startButton.onClick.AddListener(() => { callback(this.index); });
    }

    public void SetButtonText(string text) {
        buttonText.text = text;
    }
}
