// Stand-in for the FFmpeg.AutoGen binding (the part that src/FFmpeg/AutoGen does not hold): the static `ffmpeg`
// functions the project calls, and the structs and enums they use. Own code written from the project's callers.
// The native FFmpeg libraries are absent: opening a stream fails with "No such file or directory", reading and
// decoding fail, the rest is inert. Memory handed out here is real and is released by av_free/avformat_close_input.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace FFmpeg.AutoGen
{
    public enum AVSampleFormat { AV_SAMPLE_FMT_FLT = 3 }

    public enum AVPixelFormat { AV_PIX_FMT_YUV420P = 0, AV_PIX_FMT_RGBA = 26 }

    public enum AVMediaType { AVMEDIA_TYPE_VIDEO = 0, AVMEDIA_TYPE_AUDIO = 1 }

    public enum AVCodecID { }

    public enum AVClassCategory { }

    public struct AVRational
    {
        public int num;
        public int den;
    }

    public unsafe struct AVFrame
    {
        public sbyte* data0, data1, data2, data3, data4, data5, data6, data7;
        public fixed int linesize[8];
        public sbyte** extended_data;
        public int width;
        public int height;
        public int nb_samples;
        public int format;
        public int sample_rate;
        public int channels;
    }

    public struct AVPacket
    {
        public long dts;
        public int stream_index;
    }

    public unsafe struct AVStream
    {
        public AVCodecContext* codec;
        public AVRational time_base;
        public AVRational avg_frame_rate;
    }

    /// <summary>FFmpeg calls callback(opaque) during blocking I/O; a nonzero result aborts it.</summary>
    public unsafe struct AVIOInterruptCB
    {
        public IntPtr callback;
        public void* opaque;
    }

    public unsafe struct AVFormatContext
    {
        public AVStream** streams;
        /// <summary>In microseconds.</summary>
        public long duration;
        public AVIOInterruptCB interrupt_callback;
    }

    public struct AVCodecContext
    {
        public AVCodecID codec_id;
        public int width;
        public int height;
        public AVPixelFormat pix_fmt;
        public int sample_rate;
        public int channels;
        public AVSampleFormat sample_fmt;
        public ulong channel_layout;
    }

    public struct AVHWAccel
    {
        public AVCodecID id;
        public AVPixelFormat pix_fmt;
    }

    // Opaque native types: only pointers to them are passed around.
    public struct AVInputFormat { }
    public struct AVCodec { }
    public struct AVDictionary { }
    public struct AVOption { }
    public struct AVBuffer { }
    public struct AVCodecParserContext { }
    public struct SwsContext { }
    public struct SwrContext { }

#pragma warning disable CS8981 // the binding's class name is lower-case
    public static unsafe class ffmpeg
#pragma warning restore CS8981
    {
        const int ENOENT = 2, EINVAL = 22;
        const int AVERROR_EOF = -('E' | 'O' << 8 | 'F' << 16 | ' ' << 24);
        const int AVERROR_STREAM_NOT_FOUND = -(0xF8 | 'S' << 8 | 'T' << 16 | 'R' << 24);
        public const int SWS_BILINEAR = 2;
        static readonly Dictionary<int, string> Messages = new Dictionary<int, string>
        {
            [-ENOENT] = "No such file or directory",
            [-EINVAL] = "Invalid argument",
            [AVERROR_EOF] = "End of file",
            [AVERROR_STREAM_NOT_FOUND] = "Stream not found",
        };
        static readonly HashSet<IntPtr> allocated = new HashSet<IntPtr>();

        static void* Alloc(int size)
        {
            var p = Marshal.AllocHGlobal(size);
            new Span<byte>((void*)p, size).Clear();
            lock (allocated) allocated.Add(p);
            return (void*)p;
        }

        public static void av_register_all() { }
        public static void avcodec_register_all() { }
        public static int avformat_network_init() => 0;
        public static int avformat_network_deinit() => 0;

        public static AVFormatContext* avformat_alloc_context() => (AVFormatContext*)Alloc(sizeof(AVFormatContext));

        /// <summary>Fails as for a missing source: frees the context passed in, sets it to null and returns
        /// AVERROR(ENOENT).</summary>
        public static int avformat_open_input(AVFormatContext** ps, string url, AVInputFormat* fmt, AVDictionary** options)
        {
            avformat_close_input(ps);
            return -ENOENT;
        }

        public static void avformat_close_input(AVFormatContext** s)
        {
            if (s == null)
                return;
            av_free(*s);
            *s = null;
        }

        public static int avformat_find_stream_info(AVFormatContext* ic, AVDictionary** options) => -EINVAL;

        /// <summary>No stream is ever found: *decoder_ret is left as it is.</summary>
        public static int av_find_best_stream(AVFormatContext* ic, AVMediaType type, int wanted_stream_nb, int related_stream, AVCodec** decoder_ret, int flags)
            => AVERROR_STREAM_NOT_FOUND;

        /// <summary>Writes the message of an error code into errbuf; returns a negative value for an unknown code
        /// (with a generic message written).</summary>
        public static int av_strerror(int errnum, sbyte* errbuf, ulong errbuf_size)
        {
            var known = Messages.TryGetValue(errnum, out var message);
            if (!known)
                message = $"Error number {errnum} occurred";
            if (errbuf != null && errbuf_size > 0)
            {
                var bytes = Encoding.ASCII.GetBytes(message);
                var n = (int)Math.Min((ulong)bytes.Length, errbuf_size - 1);
                for (var i = 0; i < n; i++)
                    errbuf[i] = (sbyte)bytes[i];
                errbuf[n] = 0;
            }
            return known ? 0 : -EINVAL;
        }

        /// <summary>Frees memory handed out here; other pointers are left alone.</summary>
        public static void av_free(void* ptr)
        {
            bool ours;
            lock (allocated) ours = allocated.Remove((IntPtr)ptr);
            if (ours)
                Marshal.FreeHGlobal((IntPtr)ptr);
        }

        public static void* av_malloc(ulong size) => Alloc((int)size);

        public static AVFrame* av_frame_alloc() => (AVFrame*)Alloc(sizeof(AVFrame));

        public static void av_init_packet(AVPacket* pkt)
        {
            *pkt = default;
            pkt->dts = long.MinValue;
        }

        public static void av_free_packet(AVPacket* pkt)
        {
            if (pkt != null)
                av_init_packet(pkt);
        }

        public static int av_read_frame(AVFormatContext* s, AVPacket* pkt) => AVERROR_EOF;

        public static int av_seek_frame(AVFormatContext* s, int stream_index, long timestamp, int flags) => -EINVAL;

        public static int avcodec_decode_audio4(AVCodecContext* avctx, AVFrame* frame, int* got_frame_ptr, AVPacket* avpkt)
        {
            if (got_frame_ptr != null)
                *got_frame_ptr = 0;
            return -EINVAL;
        }

        public static int avcodec_decode_video2(AVCodecContext* avctx, AVFrame* picture, int* got_picture_ptr, AVPacket* avpkt)
        {
            if (got_picture_ptr != null)
                *got_picture_ptr = 0;
            return -EINVAL;
        }

        public static int avcodec_open2(AVCodecContext* avctx, AVCodec* codec, AVDictionary** options) => -EINVAL;
        public static void avcodec_flush_buffers(AVCodecContext* avctx) { }
        public static int avcodec_close(AVCodecContext* avctx) => 0;
        public static AVHWAccel* av_hwaccel_next(AVHWAccel* hwaccel) => null;

        public static SwsContext* sws_getContext(int srcW, int srcH, AVPixelFormat srcFormat, int dstW, int dstH, AVPixelFormat dstFormat,
            int flags, void* srcFilter, void* dstFilter, double* param) => null;

        public static int sws_scale(SwsContext* c, sbyte** srcSlice, int* srcStride, int srcSliceY, int srcSliceH, sbyte** dst, int* dstStride) => -EINVAL;
        public static void sws_freeContext(SwsContext* swsContext) { }

        public static long av_frame_get_best_effort_timestamp(AVFrame* frame) => long.MinValue;

        public static long av_get_default_channel_layout(int nb_channels) => 0;

        /// <summary>Bytes needed for nb_samples of nb_channels interleaved samples; only the float format is known.</summary>
        public static int av_samples_get_buffer_size(int* linesize, int nb_channels, int nb_samples, AVSampleFormat sample_fmt, int align)
        {
            if (sample_fmt != AVSampleFormat.AV_SAMPLE_FMT_FLT || nb_channels <= 0 || nb_samples <= 0)
                return -EINVAL;
            var size = nb_channels * nb_samples * sizeof(float);
            if (align > 1)
                size = (size + align - 1) / align * align;
            if (linesize != null)
                *linesize = size;
            return size;
        }

        /// <summary>Line sizes and line counts of the planes of an image, rows padded to align bytes; only packed
        /// RGBA and planar YUV 4:2:0 are known. Returns the number of planes, 0 for another format or size.</summary>
        static int ImagePlanes(AVPixelFormat pix_fmt, int width, int height, int align, int* linesize, int* lines)
        {
            if (width <= 0 || height <= 0)
                return 0;
            align = Math.Max(align, 1);
            if (pix_fmt == AVPixelFormat.AV_PIX_FMT_RGBA)
            {
                linesize[0] = (width * 4 + align - 1) / align * align;
                lines[0] = height;
                return 1;
            }
            if (pix_fmt != AVPixelFormat.AV_PIX_FMT_YUV420P)
                return 0;
            linesize[0] = (width + align - 1) / align * align;
            linesize[1] = linesize[2] = ((width + 1) / 2 + align - 1) / align * align;
            lines[0] = height;
            lines[1] = lines[2] = (height + 1) / 2;
            return 3;
        }

        public static int av_image_get_buffer_size(AVPixelFormat pix_fmt, int width, int height, int align)
        {
            int* linesize = stackalloc int[3], lines = stackalloc int[3];
            int planes = ImagePlanes(pix_fmt, width, height, align, linesize, lines), size = 0;
            if (planes == 0)
                return -EINVAL;
            for (var i = 0; i < planes; i++)
                size += linesize[i] * lines[i];
            return size;
        }

        /// <summary>Points dst_data at the planes of an image laid out one after another in src; returns its size.</summary>
        public static int av_image_fill_arrays(sbyte** dst_data, int* dst_linesize, sbyte* src, AVPixelFormat pix_fmt, int width, int height, int align)
        {
            int* lines = stackalloc int[3];
            int planes = ImagePlanes(pix_fmt, width, height, align, dst_linesize, lines), size = 0;
            if (planes == 0)
                return -EINVAL;
            for (var i = 0; i < planes; i++)
            {
                dst_data[i] = src + size;
                size += dst_linesize[i] * lines[i];
            }
            return size;
        }

        public static SwrContext* swr_alloc_set_opts(SwrContext* s, long out_ch_layout, AVSampleFormat out_sample_fmt, int out_sample_rate,
            long in_ch_layout, AVSampleFormat in_sample_fmt, int in_sample_rate, int log_offset, void* log_ctx) => null;

        public static int swr_init(SwrContext* s) => -EINVAL;

        public static int swr_convert(SwrContext* s, sbyte** @out, int out_count, sbyte** @in, int in_count) => -EINVAL;

        public static void swr_free(SwrContext** s)
        {
            if (s != null)
                *s = null;
        }

        public static AVRational av_get_time_base_q() => new AVRational { num = 1, den = 1000000 };

        /// <summary>a * bq / cq, rounded to the nearest integer (halves away from zero).</summary>
        public static long av_rescale_q(long a, AVRational bq, AVRational cq)
        {
            Int128 b = (Int128)bq.num * cq.den, c = (Int128)cq.num * bq.den;
            if (c == 0)
                return long.MinValue;
            if (c < 0)
            {
                b = -b;
                c = -c;
            }
            var r = a * b;
            return (long)(r >= 0 ? (r + c / 2) / c : -((-r + c / 2) / c));
        }
    }
}
