/*
 * Settings panel for video recording that passes its button clicks to
 * RecordingVideoControl.Instance. Each time the panel is enabled, it refreshes the folder path and
 * the Start/Stop caption from the controller's state. The browse button opens a folder picker, and
 * the chosen folder is shown and then stored through the controller.
 */
using RenderHeads.Media.AVProMovieCapture;
using UnityEngine;
using UnityEngine.UI;

public class RecordingSettiingsUI : MonoBehaviour
{
    public Button recordButton;
    public Button browseButton;
    public Text path;

    void Start()
    {
        recordButton.onClick.AddListener(RecordingStartStop);
        browseButton.onClick.AddListener(fbrowse);
    }

    void OnEnable()
    {
        path.text = RecordingVideoControl.Instance.GetRecordingPath();
        recordButton.GetComponentInChildren<Text>().text = RecordingVideoControl.Instance.isRecording ? "Stop" : "Start";
    }

    void RecordingStartStop()
    {
        RecordingVideoControl.Instance.ToggleRecording();
        recordButton.GetComponentInChildren<Text>().text = RecordingVideoControl.Instance.isRecording ? "Stop" : "Start";
    }

    void fbrowse()
    {
        string[] file = SFB.StandaloneFileBrowser.OpenFolderPanel("Select Folder", path.text, false);

        // An empty result leaves the current path untouched.
        if (file.Length == 0)
            return;

        path.text = file[0];
        RecordingVideoControl.Instance.SetRecordingPath(file[0]);
    }

}
