/*
 * Sequential-layout mirror of the FFmpeg AVClass, which gives a class name, options, a version,
 * logging offsets and a category. Its function pointers, such as item_name, child_next and
 * query_ranges, are stored as raw nint values.
 */
using System.Runtime.InteropServices;

namespace FFmpeg.AutoGen
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct AVClass
    {
        public unsafe sbyte* class_name;

        public nint item_name;

        public unsafe AVOption* option;

        public int version;

        public int log_level_offset_offset;

        public int parent_log_context_offset;

        public nint child_next;

        public nint child_class_next;

        public AVClassCategory category;

        public nint get_category;

        public nint query_ranges;
    }
}
