/*
 * Buffer reference holding the underlying buffer, a data pointer and the data size.
 */
namespace FFmpeg.AutoGen
{
    public struct AVBufferRef
    {
        public unsafe AVBuffer* buffer;

        public unsafe sbyte* data;

        public int size;
    }
}
