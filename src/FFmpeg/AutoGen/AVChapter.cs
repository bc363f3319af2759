/*
 * Chapter record with an id and a metadata dictionary; start and end are counted in time_base
 * units.
 */
namespace FFmpeg.AutoGen
{
    public struct AVChapter
    {
        public int id;

        public AVRational time_base;

        public long start;

        public long end;

        public unsafe AVDictionary* metadata;
    }
}
