/*
 * Bitstream filter context that holds private data, its filter, a parser, an argument string and a
 * next link.
 */
namespace FFmpeg.AutoGen
{
    public struct AVBitStreamFilterContext
    {
        public unsafe void* priv_data;

        public unsafe AVBitStreamFilter* filter;

        public unsafe AVCodecParserContext* parser;

        public unsafe AVBitStreamFilterContext* next;

        public unsafe sbyte* args;
    }
}
