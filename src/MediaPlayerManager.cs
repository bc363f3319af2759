using System;

/// <summary>
/// Notices about the media preview image. DownloadTextureFailed tells the preview panel
/// (MediaPreviewControl) that no preview image could be had, so it goes back to its "no image"
/// state. The preview URL itself arrives as TSfsManager.OnPreviewVideoSlide and the panel downloads
/// it and handles a failed download on its own, so nothing in this edition raises the event.
/// </summary>
public static class MediaPlayerManager
{
    public static event Action DownloadTextureFailed = delegate { };
}
