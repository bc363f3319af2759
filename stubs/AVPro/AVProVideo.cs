// Stand-in for the RenderHeads AVPro Video plug-in: the MediaPlayer component and media paths. Own code written
// from the project's callers. Plain state: the player keeps the media it was asked to open; nothing is decoded.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType { AbsolutePathOrURL }

    public class MediaPath
    {
        public string Path { get; }
        public MediaPathType PathType { get; }

        public MediaPath(string path, MediaPathType pathType)
        {
            Path = path;
            PathType = pathType;
        }
    }

    /// <summary>A video player component: <see cref="OpenMedia"/> records the media, <see cref="Stop"/> ends
    /// playback. Nothing is decoded or shown.</summary>
    public class MediaPlayer : MonoBehaviour
    {
        public MediaPath MediaPath { get; private set; }
        /// <summary>True from an OpenMedia with autoPlay until Stop.</summary>
        public bool IsPlaying { get; private set; }

        public bool OpenMedia(MediaPath path, bool autoPlay = true)
        {
            MediaPath = path;
            IsPlaying = autoPlay;
            return true;
        }

        public void Stop() => IsPlaying = false;
    }
}
