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

    public enum AVPixelFormat { }

    public enum AVCodecID { }

    public enum AVClassCategory { }

    public struct AVRational
    {
        public int num;
        public int den;
    }

    public unsafe struct AVFrame
    {
        public sbyte** extended_data;
        public int nb_samples;
        public int sample_rate;
        public int channels;
    }

    public struct AVPacket
    {
        public long dts;
        public int stream_index;
    }

    public struct AVStream
    {
        public AVRational time_base;
        public AVRational avg_frame_rate;
    }

    public struct AVFormatContext
    {
        /// <summary>In microseconds.</summary>
        public long duration;
    }

    public struct AVCodecContext
    {
        public int width;
        public int height;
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
        static readonly Dictionary<int, string> Messages = new Dictionary<int, string>
        {
            [-ENOENT] = "No such file or directory",
            [-EINVAL] = "Invalid argument",
            [AVERROR_EOF] = "End of file",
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

        public static void avcodec_flush_buffers(AVCodecContext* avctx) { }
        public static int avcodec_close(AVCodecContext* avctx) => 0;
        public static AVHWAccel* av_hwaccel_next(AVHWAccel* hwaccel) => null;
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
