/*
 * Pressing T toggles both tracker models together; they are treated as visible at start, whatever
 * their state in the scene.
 */
using UnityEngine;

public class TrackersControl : MonoBehaviour
{
    bool enabled= true;
    public GameObject leftTackerModel;
    public GameObject rightTrackerModel;
    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.T))
        {
            enabled = !enabled;
            leftTackerModel.SetActive(enabled);
            rightTrackerModel.SetActive(enabled);
        }
    }
}
