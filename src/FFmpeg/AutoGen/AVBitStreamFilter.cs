/*
 * Sequential-layout mirror of an FFmpeg bitstream filter: its name, private data size, filter and
 * close callbacks held as nint, and a next link.
 */
using System.Runtime.InteropServices;

namespace FFmpeg.AutoGen
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct AVBitStreamFilter
    {
        public unsafe sbyte* name;

        public int priv_data_size;

        public nint filter;

        public nint close;

        public unsafe AVBitStreamFilter* next;
    }
}
