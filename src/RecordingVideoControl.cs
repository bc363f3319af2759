/*
 * Owns the scene's movie capture component and exposes it through the static Instance set in
 * Awake. The output folder is kept in PlayerPrefs under "path" and falls back to the capture's
 * default folder. isRecording mirrors the capture state and is flipped by ToggleRecording or by
 * the keyboard shortcuts.
 */
using RenderHeads.Media.AVProMovieCapture;
using UnityEngine;
using UnityEngine.UI;

public class RecordingVideoControl : MonoBehaviour
{
    public static RecordingVideoControl Instance;
    [SerializeField]
    CaptureBase movieCapture;

    public bool isRecording;

    void Awake()
    {
        Instance = this;

        movieCapture.OutputFolderType = CaptureBase.FolderType.Custom;
        movieCapture.OutputFolderPath = PlayerPrefs.GetString("path", movieCapture.GetDefaultOutputFolder());

    }

    public string GetRecordingPath()
    {
        return movieCapture.OutputFolderPath;
    }

    public void SetRecordingPath(string path)
    {
        movieCapture.OutputFolderType = CaptureBase.FolderType.Custom;
        movieCapture.OutputFolderPath = path;
        PlayerPrefs.SetString("path", path);
        PlayerPrefs.Save();
    }

    public void ToggleRecording()
    {
        // The flag is flipped first and then decides whether to start or stop; it is not checked
        // against IsCapturing here.
        isRecording = !isRecording;

        if (isRecording)
            movieCapture.StartCapture();
        else
            movieCapture.StopCapture(false, false, false);
    }

    void Update()
    {
        // While Left Ctrl is held, R starts capture and F stops it, each only when the capture's
        // own state allows it.
        if (Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyDown(KeyCode.F) && movieCapture.IsCapturing())
            {
                isRecording = false;
                movieCapture.StopCapture(false, false, false);
            }

            else if (Input.GetKeyDown(KeyCode.R) && !movieCapture.IsCapturing())
            {
                isRecording = true;
                movieCapture.StartCapture();
            }
        }
    }

}
