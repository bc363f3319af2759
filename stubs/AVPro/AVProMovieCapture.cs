// Stand-in for the RenderHeads AVPro Movie Capture plug-in: the capture component's output folder and
// start/stop state. Own code written from the project's callers. Plain state: nothing is captured, encoded or written.
using System;
using System.IO;
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    /// <summary>A movie capture component. StartCapture names the file it would write (<see cref="LastFilePath"/>)
    /// in the output folder and reports capturing until StopCapture; no frame is recorded.</summary>
    public class CaptureBase : MonoBehaviour
    {
        public enum FolderType { ProjectFolder, Custom }

        bool capturing;

        public FolderType OutputFolderType { get; set; }
        public string OutputFolderPath { get; set; }
        /// <summary>The file the last capture went to; null before the first StartCapture.</summary>
        public string LastFilePath { get; private set; }

        /// <summary>The folder a capture goes to: the custom path when one is set, else "Captures" under the
        /// persistent data path.</summary>
        public string GetDefaultOutputFolder() =>
            OutputFolderType == FolderType.Custom && !string.IsNullOrEmpty(OutputFolderPath)
                ? OutputFolderPath
                : Path.Combine(Application.persistentDataPath, "Captures");

        public bool StartCapture()
        {
            if (capturing)
                return false;
            capturing = true;
            LastFilePath = Path.Combine(GetDefaultOutputFolder(), $"MovieCapture_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.mp4");
            return true;
        }

        public void StopCapture(bool skipPendingFrames = false, bool ignorePendingFileWrites = false, bool waitForFileWrites = false) =>
            capturing = false;

        public bool IsCapturing() => capturing;

        /// <summary>The id of the render event that reports the capture state to the native side.</summary>
        public static int GetCaptureEventId() => 0x4D43;
    }

    /// <summary>Issues render events to the native capture side; here it only keeps the last event id.</summary>
    public static class CaptureReporter
    {
        public static int LastEventId { get; private set; } = -1;

        public static void IssueEvent(int eventId) => LastEventId = eventId;
    }
}
