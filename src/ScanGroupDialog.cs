/*
 * Shows one group's name in a popup together with the names of the groups before and after it, and
 * hides the neighbour slots at either end. ShowDialog stores the confirm and close callbacks. Each
 * button hides the popup before calling its callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sfs2X.Entities.Data;

public class ScanGroupDialog : MonoBehaviour
{
    [SerializeField] private TMP_Text currentGroupText;
    [SerializeField] private TMP_Text descriptionText;
    [SerializeField] private GameObject closeButton;

    [SerializeField] private GameObject confirmButton;

    [SerializeField] private GameObject nextGroup;
    [SerializeField] private TMP_Text nextGroupText;

    [SerializeField] private GameObject previouGroup;
    [SerializeField] private TMP_Text previousGroupText;


    Action onConfirm;
    Action onClose;

    // Start is called before the first frame update
    void Start()
    {
        closeButton.GetComponent<Button>().onClick.AddListener(CloseClicked);
        confirmButton.GetComponent<Button>().onClick.AddListener(ConfirmClicked);
    }

    public void ShowDialog(int pivotId, JSONObject steps, Action onConfirm, Action onClose)
    {

        // current step
        string description = steps[pivotId]["scan_step_name"].str;
        currentGroupText.text = description;

        // upadet events cloe, confirm
        this.onConfirm = onConfirm;
        this.onClose = onClose;

        // show
        gameObject.SetActive(true);


        // The first group has no previous group, so that slot is hidden.
        if (pivotId == 0)
        {
            previouGroup.SetActive(false);
        }
        else
        {
            previouGroup.SetActive(true);
            previousGroupText.text = steps[pivotId - 1]["scan_step_name"].str;
        }

        // set relative steps
        int nextpivotId = pivotId + 1;

        // Example: with 4 groups and pivotId 3, position 4 is out of range and the next slot
        // hides.
        if (nextpivotId < steps.Count)
        {
            nextGroup.SetActive(true);
            nextGroupText.text = steps[nextpivotId]["scan_step_name"].str;
        }
        else
        {
            nextGroup.SetActive(false);
        }

    }

    public void ConfirmClicked()
    {
        gameObject.SetActive(false);
        // Runs the callback from the latest ShowDialog call.
        onConfirm.Invoke();
    }

    public void CloseClicked()
    {
        gameObject.SetActive(false);
        onClose.Invoke();
    }
}
