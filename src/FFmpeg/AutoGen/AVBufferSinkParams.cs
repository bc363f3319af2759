/*
 * Video buffer-sink parameters holding a pointer to the allowed pixel formats.
 */
namespace FFmpeg.AutoGen
{
    public struct AVBufferSinkParams
    {
        public unsafe AVPixelFormat* pixel_fmts;
    }
}
