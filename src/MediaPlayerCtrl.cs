/*
 * Plays a local file or network stream on Unity objects by decoding it with FFmpeg on background
 * threads. SetFileName starts an open thread that builds the demuxer, the decoders and a pixel
 * conversion context. Once the player reaches READY, UpdateVideoToTexture starts a reading thread.
 * That thread fills a video packet queue and a second packet queue, decodes both, and queues frame
 * bytes with their times and float audio chunks with their sample offsets. In each Update the main
 * thread advances a clock from frame time, uploads at most one queued frame through the native
 * texture plugin, writes audio into a looping 300-second AudioClip and moves the AudioSource
 * toward the frame time. Delegates and UnityEvents report resize, ready, first frame, buffering,
 * end, error and disconnect, and unload and seek stop the worker threads before freeing or moving
 * the native state they share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

using FFmpeg.AutoGen;

/// <summary>
/// Play video and 3D Surround Sound
/// </summary>
/// <remarks>
/// Playing moive file in GameObjet
/// </remarks> 
/// <code>
/// //********** Sample Code **********
/// 
/// public MediaPlayerCtrl scrMedia;
/// void Start()
/// {
///     scrMedia.Load("moviename");
///     scrMedia.Play();
/// }
/// 
/// //*********************************
/// </code>
public partial class MediaPlayerCtrl : MonoBehaviour
{
    /// <summary>
    /// Error codes passed to OnVideoError. OnError turns the members it lists into readable log
    /// text and prints any other value as a number.
    /// </summary>
    public enum MEDIA_ERROR {
        MEDIA_ERROR_NOT_VALID_FOR_PROGRESSIVE_PLAYBACK = 200,
        MEDIA_ERROR_IO = -1004,
        MEDIA_ERROR_MALFORMED = -1007,
        MEDIA_ERROR_TIMED_OUT = -110,
        MEDIA_ERROR_UNSUPPORTED = -1010,
        MEDIA_ERROR_SERVER_DIED = 100,
        MEDIA_ERROR_UNKNOWN = 1
    };
    /// <summary>
    /// Cap on queued video packets: ThreadOnDecoding reads a new packet only while m_vpktDecode
    /// holds fewer than 256, which bounds memory when reading outruns decoding. The other packet
    /// queue has no cap of its own.
    /// </summary>
    private const int iQueueSize = 256;

    [SerializeField]
    private AudioMixerGroup audioMixerGroup;

    public string m_strFileName = ""; //Local Filename or URL 

    //Texture
    private Texture2D m_TextureBGRA = null;
    /// <summary>
    /// Each resize moves the current texture into this slot and destroys the one held there before,
    /// so a replaced texture lives on until the following resize or ResizeReleaseTexture.
    /// </summary>
    private Texture2D m_textureCacheBGRA = null;
    /// <summary>
    /// In fast mode this full-size Alpha8 texture holds the Y plane. It is bound to the shader's _Y
    /// and its native pointer goes to _textureNativeY.
    /// </summary>
    private Texture2D m_TextureYUV = null;
    /// <summary>
    /// In fast mode holds the half-size U plane, bound to _U and passed as _textureNativeU.
    /// </summary>
    private Texture2D m_TextureY = null;
    /// <summary>
    /// In fast mode holds the half-size V plane, bound to _V and passed as _textureNativeV.
    /// </summary>
    private Texture2D m_TextureU = null;
    private Texture2D m_textureCacheYUV = null;
    private Texture2D m_textureCacheY = null;
    private Texture2D m_textureCacheU = null;

    /// <summary>
    /// Player state. It is written by the main thread and by the open thread in OpenMovie, and read
    /// by the worker threads, which pause audio decoding on PAUSED and stop waiting on ERROR.
    /// </summary>
    private State m_State = State.NOT_READY;
    /// <summary>
    /// Playback position in milliseconds as of the previous Update. Comparing it with the current
    /// value tells whether the clock moved, which drives the buffering events.
    /// </summary>
    private int m_iCurrentSeekPosition = 0;

    private int m_iVideoWidth = 0;
    private int m_iVideoHeight = 0;

    public enum State
    {
        NOT_READY = 0,
        READY,
        END,
        PLAYING,
        PAUSED,
        STOPPED,
        ERROR
    };

    /// <summary>
    /// When set, ResizeScreen scales each object in m_objResize to fill the screen before applying
    /// the aspect rule.
    /// </summary>
    public bool m_bFullScreen = false;
    //Render performance improvement On PC
    public bool m_bPC_FastMode = false;

    public delegate void VideoResize();
    public VideoResize OnResize;

    public delegate void VideoReady();
    public VideoReady OnReady;

    public delegate void VideoEnd();
    public VideoEnd OnEnd;

    public delegate void VideoError(MEDIA_ERROR errorCode, MEDIA_ERROR errorCodeExtra);
    public VideoError OnVideoError;

    public delegate void VideoFirstFrameReady();
    public VideoFirstFrameReady OnVideoFirstFrameReady;

    public delegate void VideoBuffering();
    public VideoBuffering OnVideoBuffering;

    public delegate void VideoBufferingEnd();
    public VideoBuffering OnVideoBufferingEnd;

    /// <summary>
    /// Native signature of FFmpeg's I/O interrupt callback. FFmpeg calls it with the opaque pointer
    /// and aborts a blocking read when it returns nonzero.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int AVIOInterruptCBDelegate(IntPtr opaque);
    public delegate void VideoInterrupt();

    private IntPtr _textureNativeBGRA = IntPtr.Zero;
    private IntPtr _textureNativeY = IntPtr.Zero;
    private IntPtr _textureNativeU = IntPtr.Zero;
    private IntPtr _textureNativeV = IntPtr.Zero;

    /// <summary>
    /// Objects that show the video. Initialize flips their UVs, and UpdateVideoToTexture assigns
    /// the textures or the YUV material to their MeshRenderer or RawImage.
    /// </summary>
    public GameObject[] m_TargetMaterial = new GameObject[1];
    /// <summary>
    /// Shader for fast mode. If unset, it is looked up by name when frames are first shown.
    /// </summary>
    public Shader m_shaderYUV;

    public float m_fVolume = 1.0f;
    private int m_iSeekPosition = 0;
    private bool m_bFirstFrameReady = false;

    /// <summary>
    /// Time, taken from currentTimeVideoCheck, at which the decode thread last queued a frame.
    /// Update compares it with Time.time for disconnect and reconnect.
    /// </summary>
    public float lastFrameAddedTime = 0.0f;
    public float lastLoadTime = 0.0f;

    /// <summary>
    /// Each Update copies Time.time into this static so the worker threads and the static interrupt
    /// callback, which can't read Time.time, have a clock. Being static, it is shared by all
    /// players.
    /// </summary>
    public static float currentTimeVideoCheck = 0.0f;
    /// <summary>
    /// Time of the last decoded frame. IOContextInterruptCB aborts I/O when currentTimeVideoCheck
    /// runs more than 10 s past it.
    /// </summary>
    public static float lastFrameReadTime = 0.0f;
    /// <summary>
    /// Multiplier on how fast time_start advances. Update sets it to 2 while more than 40 frames
    /// are queued and back to 1 below 15, so a backlog drains at double speed. SetSpeed also writes
    /// it.
    /// </summary>
    public float m_fSpeed = 1.0f;
    /// <summary>
    /// Number of decoded frames waiting to be shown, refreshed each Update while playing or paused.
    /// </summary>
    public float frameCount = 1.0f;
    private int m_iLoop;
    private bool m_bReady = false;
    /// <summary>
    /// Set once opening has been started. Update uses it both to auto-load only once and to enable
    /// the disconnect check.
    /// </summary>
    private bool m_bSetFilename = false;
    /// <summary>
    /// Overwritten in Initialize from the device model. When set, non-fast textures use RGB565
    /// instead of RGBA32.
    /// </summary>
    public bool m_bSupportRockchip = true;
    public bool m_bAutoPlay = true;
    public enum SCALE_VALUE
    {
        SCALE_X_TO_Y = 0,
        SCALE_X_TO_Z,
        SCALE_Y_TO_X,
        SCALE_Y_TO_Z,
        SCALE_Z_TO_X,
        SCALE_Z_TO_Y,
        SCALE_X_TO_Y_2
    };
    /// <summary>
    /// Video height over width, as last computed by ResizeScreen.
    /// </summary>
    public float fRatio = 0.56f;
    /// <summary>
    /// How ResizeScreen derives one scale axis from another. ResizeScreen may overwrite it, and the
    /// new value stays for later calls.
    /// </summary>
    public SCALE_VALUE m_ScaleValue = SCALE_VALUE.SCALE_X_TO_Y;
    /// <summary>
    /// Objects ResizeScreen rescales to the video's aspect ratio. Null entries are skipped.
    /// </summary>
    public GameObject[] m_objResize;
    public bool m_bLoop = false;
    public UnityEvent m_eventOnResize;
    public UnityEvent m_eventOnReady;
    public UnityEvent m_eventOnEnd;
    public UnityEvent m_eventOnVideoError;
    public UnityEvent m_eventOnVideoFirstFrameReady;
    public UnityEvent m_eventOnVideoBuffering;
    public UnityEvent m_eventOnVideoBufferingEnd;
    private bool m_bInit = false;
    private bool m_bSeekResume = false;
    public bool isUnloading = false;
    /// <summary>
    /// False after Update raised onVideoDisconnect, so onVideoConnect fires once when frames arrive
    /// again.
    /// </summary>
    private bool m_bConnected = true;
    /// <summary>
    /// False until Update creates textures for the current video size. Load and UnLoadVideo clear
    /// it so the next video gets fresh textures.
    /// </summary>
    private bool m_bResize = false;
    /// <summary>
    /// Set when the app is paused while the video is already paused. The READY branch of Update
    /// then replays the stored seek instead of raising the ready events.
    /// </summary>
    private bool m_bPendingSeek = false;
    private bool m_bIsSeek = false;
    /// <summary>
    /// Set by Play in NOT_READY, so playback starts when the READY branch of Update runs.
    /// </summary>
    private bool m_bStartCoroutine = false;
    /// <summary>
    /// Video packets read by Decoding and consumed by DecodeAudio. The queue holds unmanaged
    /// AVPacket pointers that whoever dequeues them must free.
    /// </summary>
    private Queue<IntPtr> m_vpktDecode = null; //AVPacket
    /// <summary>
    /// Every non-video packet read by Decoding. audio_thread decodes those from the audio stream
    /// and frees them all.
    /// </summary>
    private Queue<IntPtr> m_vpktAudioDecode = null; //AVPacket
    private int stream_audio_index;
    private int stream_video_index;
    /// <summary>
    /// Looping 300-second clip. Decoded audio is written into it at sample offsets wrapped by its
    /// length.
    /// </summary>
    private AudioClip m_audioClip;
    private AudioSource m_audioPlayer;
    /// <summary>
    /// Running per-channel sample index of decoded audio. It is reset from the audio timestamp on a
    /// seek or a large jump, and reduced by 300 s of samples each time audio passes another 300 s
    /// mark.
    /// </summary>
    private long _faudioindex = 0;
    /// <summary>
    /// Number of 300-second wraps already subtracted from _faudioindex.
    /// </summary>
    private int s_iBufferCount = 0;
    /// <summary>
    /// Timestamp in seconds of the last decoded audio frame.
    /// </summary>
    private double audioLastPTS = 0;
    /// <summary>
    /// Set when a video opens. The first frame shown clears it after raising the first-frame events
    /// and setting up audio.
    /// </summary>
    private bool m_bFirstFrame = false;
    /// <summary>
    /// ID obtained from the native plugin's SetTexture. It is used in every upload and render event
    /// and released in Deinitialize.
    /// </summary>
    private int m_iPlayID;
    /// <summary>
    /// Thread running OpenMovie. While it is non-null, opening is in progress, which blocks
    /// SetFileName, SeekPosition and UpdateVideoToTexture.
    /// </summary>
    private Thread _playThread;
    /// <summary>
    /// Stop request for the worker threads. It is set while resources are released and cleared at
    /// the end of ResourceRelease.
    /// </summary>
    private bool m_bStop = false;
    private bool m_bOpenPlay = false;
    private IntPtr _interruptCallback = IntPtr.Zero;
    private bool m_bClose = false;
    private UnityEngine.Rendering.GraphicsDeviceType s_platform;
    private VideoInterrupt _onVideoInterrupt;
    private bool m_bWaitingFrameDecoding = false;
    /// <summary>
    /// Time in seconds of the frame shown last, compared with time_start to decide whether the next
    /// frame is due.
    /// </summary>
    private float pts = 0;
    /// <summary>
    /// Playback clock in seconds. Update advances it while frames are queued; seeks, the first
    /// audio frame after a seek, and frames more than 2 s off reset it.
    /// </summary>
    private float time_start = 0;

    float[] audio_chunk;
    /// <summary>
    /// Static, so setting it in UnLoad affects every player. It ends the decode loop, makes the
    /// interrupt callback abort I/O and blocks SeekPosition.
    /// </summary>
    public static bool bEnd;
    /// <summary>
    /// Thread running OpenPlay.
    /// </summary>
    private Thread _decodingThread;
    /// <summary>
    /// Thread running ThreadOnDecoding, which reads and decodes packets.
    /// </summary>
    private Thread _playThread0;
    /// <summary>
    /// Decoded audio chunks as interleaved floats. listLength holds each chunk's sample index and
    /// listLengeth2 its timestamp at the same position, and audio_thread and audio_filter add and
    /// remove entries in all three together.
    /// </summary>
    private List<float[]> listData;
    /// <summary>
    /// Converted frame bytes. queuePTS holds each frame's time in seconds; both are enqueued
    /// together under the queueData lock.
    /// </summary>
    private Queue<byte[]> queueData;
    private List<double> listLength;
    private List<double> listLengeth2;
    private Queue<float> queuePTS;
    /// <summary>
    /// Set by ThreadOnDecoding when its loop exits. CoMonoDestroy waits on it.
    /// </summary>
    private bool decoded = false;
    private bool _audioBuffered = true;
    /// <summary>
    /// When set, Decoding stops reading and OpenPlay finishes once the video packet queue is empty.
    /// </summary>
    private bool m_bDecodeEnd = false;
    private bool _flag;
    /// <summary>
    /// Used only by audio_filter, as the number of floats of listData[0] still unread.
    /// </summary>
    private int channels;
    /// <summary>
    /// Index into listData where the first-frame audio write resumes.
    /// </summary>
    private int sampleOffset3 = -1;
    /// <summary>
    /// Shared YUV material, built on first use and given to every target in fast mode.
    /// </summary>
    private Material mat;
    private bool yuvFlag;
    /// <summary>
    /// Set when a seek or a new file starts, so the next decoded audio frame resets time_start and
    /// the sample index from its timestamp.
    /// </summary>
    private bool m_bSeek = false;

    /// <summary>
    /// Raised at the end of each ResizeScreen call that gets past its state and size checks.
    /// </summary>
    public System.Action OnScreenSizeChange = delegate { };
    /// <summary>
    /// Raised by Update once at least 25 s have passed since the last load or report and no frame
    /// has been added for 5 s.
    /// </summary>
    public System.Action onVideoDisconnect = delegate { };
    public System.Action onVideoConnect = delegate { };

    /// <summary>
    /// Asks the native plugin for a play ID, which is kept in m_iPlayID.
    /// </summary>
    [DllImport("EasyMovieTexture")]
    private static extern int SetTexture();

    [DllImport("EasyMovieTexture")]
    private static extern void ReleaseTexture(int iID);

    /// <summary>
    /// Uploads one frame's bytes to either the RGBA texture or the three plane textures, given by
    /// native pointer. The pointers not used in that mode are passed as zero.
    /// </summary>
    [DllImport("EasyMovieTexture")]
    private static extern void SetTextureFromUnity(int iID, IntPtr texture, IntPtr textureY, IntPtr textureU, IntPtr textureV, int w, int h, byte[] data);

    /// <summary>
    /// Returns the native render callback that GL.IssuePluginEvent runs on the render thread.
    /// </summary>
    [DllImport("EasyMovieTexture")]
    private static extern IntPtr GetRenderEventFunc();

    /// <summary>
    /// Holds the size, format and plane pointers of the converted picture. Its planes point into
    /// video_out_buffer.
    /// </summary>
    private unsafe AVFrame* pOri_Frame = null;
    /// <summary>
    /// Buffer that sws_scale writes the converted picture into. DecodeAudio copies it into a
    /// managed array for each frame.
    /// </summary>
    private unsafe sbyte* video_out_buffer = null;
    private unsafe SwsContext* video_Sws_context = null;
    private unsafe AVCodecContext* video_dec_ctx = null; 
    private unsafe AVCodecContext* audio_dec_ctx = null;
    private unsafe AVFrame* video_dec_frame = null; 
    private unsafe AVFrame* audio_dec_frame = null;
    private unsafe AVFormatContext* video_fctx = null;
    /// <summary>
    /// Scratch pointer. It holds the audio packet in progress in audio_thread and the packet being
    /// freed in ResourceRelease, ReleaseDecoder and SeekPosition.
    /// </summary>
    private unsafe AVPacket* video_dec_pkt = null;
    private unsafe AVStream* video_stream = null;
    private unsafe AVStream* video_audio_stream = null;
    private unsafe AVPacket* playerPlayFrame = null;

    #region MonoFunc
    /// <summary>
    /// Initializes once here. Load also calls Initialize if it hasn't run yet.
    /// </summary>
    void Awake()
    {
        if (!m_bInit)
        {
            Initialize();
        }
    }

    void Start()
    {
        // Starts the 25 s window before Update may report a disconnect.
        lastLoadTime = Time.time;
    }

    //delay destroy
    IEnumerator CoMonoDestroy()
    {
        // Unload runs over several frames. The decode thread gets time to leave its loop before
        // the native state it uses is freed, and the object is destroyed last.
        m_bResize = false;
        isUnloading = true;
        UnityEngine.Debug.Log("Player unload start" + decoded.ToString());

        // The state is held at NOT_READY while waiting, so Update neither uploads frames nor
        // starts threads. It is restored before ResourceRelease, which does nothing in NOT_READY.
        State stateBeforeUnload = m_State;
        m_State = State.NOT_READY;
        yuvFlag = false;
        if (_playThread0 != null)
        {
            // Polls once a second until ThreadOnDecoding has left its loop. UnLoad set bEnd and
            // m_bStop, which end that loop.
            while (!decoded)
            {
                UnityEngine.Debug.Log("Player unload  " + currentTimeVideoCheck.ToString());
                yield return new WaitForSeconds(1.0f);
            }
            _playThread0 = null;
        }
        UnityEngine.Debug.Log("Player unload " + decoded.ToString());
        if (_playThread != null)
        {
            while (_playThread.IsAlive)
            {
                // Abort is repeated each frame until the thread has stopped.
                _playThread.Abort();
                yield return new WaitForEndOfFrame();
            }
            _playThread = null;
        }
        if (_decodingThread != null)
        {
            while (_decodingThread.IsAlive)
            {
                _decodingThread.Abort();
                yield return new WaitForEndOfFrame();
            }
            _decodingThread = null;
        }
        UnityEngine.Debug.Log("Player unload2 ");
        m_State = stateBeforeUnload;
        // Frees the decoder state. Destroy then triggers OnDestroy, whose ResourceRelease returns
        // at once because this call left the state NOT_READY.
        ResourceRelease();
        Destroy(gameObject);   
        isUnloading = false;
    }

    public void UnLoad()
    {
        // bEnd also makes the interrupt callback abort any blocking read, so reading can return.
        bEnd = true;
        m_bStop = true;
        // An empty file name makes Update return at its first check.
        m_strFileName = "";
        isUnloading = true;
        StartCoroutine(CoMonoDestroy());
        m_bSetFilename = false;
        lastLoadTime = Time.time;
        lastFrameAddedTime = Time.time;
    }

    void Initialize()
    {
        // Appends the Plugins folder under the data path to this process's PATH, once, so native
        // libraries there can be found when they are loaded by name.
        string path = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Process);
        string dllPath = Application.dataPath + Path.DirectorySeparatorChar + "Plugins";

        if (!path.Contains(dllPath))
            Environment.SetEnvironmentVariable("PATH", path + Path.PathSeparator + dllPath, EnvironmentVariableTarget.Process);

        // Chooses RGB565 textures when the device model contains the checked name. This replaces
        // whatever value the inspector set.
        if (SystemInfo.deviceModel.Contains("rockchip"))
            m_bSupportRockchip = true;
        else
            m_bSupportRockchip = false;

        //setting for OpenGL
        if (m_TargetMaterial != null)
        {
            for (int i = 0; i < m_TargetMaterial.Length; i++)
            {
                if (m_TargetMaterial[i] != null)
                {
                    if (m_TargetMaterial[i].GetComponent<MeshFilter>() != null)
                    {
                        // Flips every mesh UV vertically, v to 1 - v (0.25 becomes 0.75), and
                        // gives RawImages a negative-height rect, so frames appear inverted on the
                        // vertical axis relative to the source UVs.
                        Vector2[] uva = m_TargetMaterial[i].GetComponent<MeshFilter>().mesh.uv;
                        for (int j = 0; j < uva.Length; j++)
                        {
                            uva[j] = new Vector2(uva[j].x, 1.0f - uva[j].y);
                        }
                        m_TargetMaterial[i].GetComponent<MeshFilter>().mesh.uv = uva;
                    }

                    if (m_TargetMaterial[i].GetComponent<RawImage>() != null)
                    {
                        m_TargetMaterial[i].GetComponent<RawImage>().uvRect = new Rect(0, 1, 1, -1);
                    }
                }
            }
        }
        // The packet queues are created here, and again in SetFileName if missing.
        if(m_vpktDecode == null)
            m_vpktDecode = new Queue<IntPtr>();
        if (m_vpktAudioDecode == null)
            m_vpktAudioDecode = new Queue<IntPtr>();

        Init_Plugin();
        m_bInit = true;
    }

    void OnApplicationQuit()
    {
    }

    void OnDisable()
    {
        // Pauses on disable. OnEnable resumes any PAUSED video, so a video the user paused also
        // resumes when the object is enabled again.
        if (GetCurrentState() == State.PLAYING)
            Pause();
    }

    void OnEnable()
    {
        if (GetCurrentState() == State.PAUSED)
        {
            Play();
        }
    }

    /// <summary>
    /// Reset current video Rendering
    /// </summary>
    /// \code
    ///     scrMedia.ResetMaterial();
    /// \endcode
    public void ResetMaterial()
    {
        
    }
    #endregion
    #region unity Event Func
    void Update()
    {
        // Publishes the frame time for the worker threads and the interrupt callback before
        // anything else, even when no file is set.
        currentTimeVideoCheck = Time.time;
        if (string.IsNullOrEmpty(m_strFileName))
        {
            return;
        }

        // Disconnect requires at least 25 s since the last load or report and more than 5 s
        // without a new frame. Example: loaded at 0 s, last frame at 22 s, now 30 s: both hold, so
        // onVideoDisconnect fires and lastLoadTime becomes 30, which holds the next report until
        // after 55 s.
        if (m_bSetFilename == true && UnityEngine.Time.time - lastLoadTime > 25 && UnityEngine.Time.time - lastFrameAddedTime > 5)
        {
            lastLoadTime = UnityEngine.Time.time;
            onVideoDisconnect.Invoke();
            m_bConnected = false;
            return;
        }
        // Reconnects only when a frame arrived within the last 0.1 s.
        if (m_bConnected == false && UnityEngine.Time.time - lastFrameAddedTime < 0.1f)
        {
            m_bConnected = true;
            onVideoConnect.Invoke();
        }

        // With auto play, the file is opened once, on the first Update. Without it, the flag is
        // set anyway, which enables the disconnect check.
        if (m_bAutoPlay)
        {
            if (m_bSetFilename == false)
            {
                string filename = m_strFileName.Trim();
                SetFileName(filename, 0); //init & play
                SetLoop_Plugin(m_bLoop);
                m_bSetFilename = true;
            }
        }
        else
            m_bSetFilename = true;

        if (m_State == State.PLAYING || m_State == State.PAUSED)
        {
            frameCount = queueData.Count;

            // Between 15 and 40 queued frames the previous speed is kept. Example: 45 queued gives
            // 2, and the speed stays 2 until the queue falls below 15.
            if (queueData.Count > 40)
                m_fSpeed = 2f;
            else if (queueData.Count < 15)
                m_fSpeed = 1.0f;

            // First pass for this video. It needs a known size, then builds textures, hands their
            // native pointers over and raises the resize events.
            if (m_bResize == false)
            {
                if (GetVideoWidth() <= 0 || GetVideoHeight() <= 0)
                    return;

                m_iVideoWidth = GetVideoWidth();
                m_iVideoHeight = GetVideoHeight();
                ResizeScreen();
                // Retires the current textures into the cache slots, destroying what was cached
                // before.
                if (m_TextureBGRA != null)
                {
                    if (m_textureCacheBGRA != null)
                    {
                        Destroy(m_textureCacheBGRA);
                        m_textureCacheBGRA = null;
                    }
                    m_textureCacheBGRA = m_TextureBGRA;
                    m_TextureBGRA = null;
                }
                if (m_TextureYUV != null)
                {
                    if (m_textureCacheYUV != null)
                    {
                        Destroy(m_textureCacheYUV);
                        m_textureCacheYUV = null;
                    }
                    m_textureCacheYUV = m_TextureYUV;
                    m_TextureYUV = null;
                }

                //YUV
                if (m_TextureY != null)
                {
                    if (m_textureCacheY != null)
                    {
                        Destroy(m_textureCacheY);
                        m_textureCacheY = null;
                    }
                    m_textureCacheY = m_TextureY;
                    m_TextureY = null;
                }
                if (m_TextureU != null)
                {
                    if (m_textureCacheU != null)
                    {
                        Destroy(m_textureCacheU);
                        m_textureCacheU = null;
                    }
                    m_textureCacheU = m_TextureU;
                    m_TextureU = null;
                }

                if (m_bPC_FastMode)
                {
                    // Fast mode uses three Alpha8 planes: a full-size Y and half-size U and V,
                    // matching YUV420P. Example: 1280x720 gives one 1280x720 texture and two
                    // 640x360 textures.
                    m_TextureYUV = new Texture2D(GetVideoWidth(), GetVideoHeight(), TextureFormat.Alpha8, false);
                    m_TextureY = new Texture2D(GetVideoWidth() / 2, GetVideoHeight() / 2, TextureFormat.Alpha8, false);
                    m_TextureU = new Texture2D(GetVideoWidth() / 2, GetVideoHeight() / 2, TextureFormat.Alpha8, false);
                    m_TextureYUV.filterMode = FilterMode.Bilinear;
                    m_TextureYUV.wrapMode = TextureWrapMode.Clamp;
                    m_TextureY.filterMode = FilterMode.Bilinear;
                    m_TextureY.wrapMode = TextureWrapMode.Clamp;
                    m_TextureU.filterMode = FilterMode.Bilinear;
                    m_TextureU.wrapMode = TextureWrapMode.Clamp;
                }
                else
                {
                    // Non-fast textures are RGB565 on the device model checked in Initialize and
                    // RGBA32 otherwise. In this mode OpenMovie converts frames to RGBA.
                    if (m_bSupportRockchip)
                    {
                        m_TextureBGRA = new Texture2D(GetVideoWidth(), GetVideoHeight(), TextureFormat.RGB565, false);
                    }
                    else
                    {
                        m_TextureBGRA = new Texture2D(GetVideoWidth(), GetVideoHeight(), TextureFormat.RGBA32, false);
                    }

                    m_TextureBGRA.filterMode = FilterMode.Bilinear;
                    m_TextureBGRA.wrapMode = TextureWrapMode.Clamp;
                }         

                // m_TextureYUV, m_TextureY and m_TextureU hold the Y, U and V planes, so their
                // pointers go to _textureNativeY, _textureNativeU and _textureNativeV in that
                // order.
                if (m_bPC_FastMode)
                {
                    _textureNativeY = m_TextureYUV.GetNativeTexturePtr();
                    _textureNativeU = m_TextureY.GetNativeTexturePtr();
                    _textureNativeV = m_TextureU.GetNativeTexturePtr();
                }
                else
                {
                    _textureNativeBGRA = m_TextureBGRA.GetNativeTexturePtr();
                }
                SetVideoSyncTexture((int)_textureNativeBGRA);
                //Activation Texture (delay Init)
                SetMediaSurfaceInit();

                m_bResize = true;
                if (OnResize != null)
                    OnResize();

                if (m_eventOnResize != null)
                    m_eventOnResize.Invoke();
            }
            else    //rechange video size
            {
                // A size change after the first pass raises the resize events before ResizeVideo
                // rebuilds the textures.
                if (GetVideoWidth() != m_iVideoWidth || GetVideoHeight() != m_iVideoHeight)
                {
                    m_iVideoWidth = GetVideoWidth();
                    m_iVideoHeight = GetVideoHeight();
                    if (OnResize != null)
                        OnResize();

                    if (m_eventOnResize != null)
                        m_eventOnResize.Invoke();

                    ResizeVideo();
                }
            }

            // Exceptions from the frame upload are logged with their stack trace and don't stop
            // the rest of Update.
            try
            {
                UpdateVideoToTexture();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.Log("update texture " + ex.StackTrace);
            }

            // An unchanged position means the clock didn't advance, which happens when no frame is
            // queued. The buffering event fires once on entering that condition and the end event
            // once on leaving it; m_bFirstFrameReady records which side the player is on.
            if (m_iCurrentSeekPosition == GetCurrentSeekPosition())
            {
                if (m_bFirstFrameReady == false)
                {
                    m_bFirstFrameReady = true;
                    if (OnVideoBuffering != null)
                        OnVideoBuffering();

                    if (m_eventOnVideoBuffering != null)
                        m_eventOnVideoBuffering.Invoke();
                }
            }
            else
            {
                if (m_bFirstFrameReady == true)
                {
                    if (OnVideoBufferingEnd != null)
                        OnVideoBufferingEnd();

                    if (m_eventOnVideoBufferingEnd != null)
                        m_eventOnVideoBufferingEnd.Invoke();
                }
                m_bFirstFrameReady = false;
            }
            m_iCurrentSeekPosition = GetCurrentSeekPosition();
        }

        // On reaching READY, a pending seek is replayed, a seek flagged as resuming also restarts
        // playback, and otherwise the ready events fire and playback starts if auto play or a
        // deferred Play asked for it. END raises the end events and restarts when looping, and
        // ERROR reports the error codes.
        if (m_State != GetCurrentState_Plugin())
        {
            m_State = GetCurrentState_Plugin();

            if (m_State == State.READY)
            {
                if (m_bPendingSeek)
                {
                    m_bPendingSeek = false;
                    SeekPosition(m_iSeekPosition);
                }
                else if (m_bIsSeek)
                {
                    m_bIsSeek = false;
                    SeekPosition(m_iSeekPosition);
                    SetPlay(m_iSeekPosition);
                }
                else
                {
                    if (OnReady != null)
                        OnReady();
                    onVideoConnect.Invoke();
                    if (m_eventOnReady != null)
                        m_eventOnReady.Invoke();

                    if (m_bAutoPlay)
                        SetPlay(0);

                    if (m_bStartCoroutine == true)
                    {
                        SetPlay(0);
                        m_bStartCoroutine = false;
                    }

                    // Applies the stored volume now that the state allows it.
                    SetVolume(m_fVolume);
                }
            }
            else if (m_State == State.END)
            {
                if (OnEnd != null)
                    OnEnd();

                if (m_eventOnEnd != null)
                    m_eventOnEnd.Invoke();

                if (m_bLoop)
                {
                    SetPlay(0);
                }
            }
            else if (m_State == State.ERROR)
            {
                OnError((MEDIA_ERROR)GetErrorCode(), (MEDIA_ERROR)GetErrorCodeExtra());
            }
        }

        // Resets Unity's cached graphics state, as native rendering through plugin events can
        // change it.
        GL.InvalidateState();
    }

    /// <summary>
    /// Destroys all eight textures, current and cached. OnDestroy calls it after ResourceRelease.
    /// </summary>
    public void ResizeReleaseTexture()
    {
        if (m_textureCacheBGRA != null)
        {
            Destroy(m_textureCacheBGRA);
            m_textureCacheBGRA = null;
        }
        if (m_TextureBGRA != null)
        {
            Destroy(m_TextureBGRA);
            m_TextureBGRA = null;
        }
        if (m_textureCacheYUV != null)
        {
            Destroy(m_textureCacheYUV);
            m_textureCacheYUV = null;
        }
        if (m_TextureYUV != null)
        {
            Destroy(m_TextureYUV);
            m_TextureYUV = null;
        }

        //YUV
        if (m_textureCacheY != null)
        {
            Destroy(m_textureCacheY);
            m_textureCacheY = null;
        }
        if (m_TextureY != null)
        {
            Destroy(m_TextureY);
            m_TextureY = null;
        }
        if (m_textureCacheU != null)
        {
            Destroy(m_textureCacheU);
            m_textureCacheU = null;
        }
        if (m_TextureU != null)
        {
            Destroy(m_TextureU);
            m_TextureU = null;
        }
    }

    public void ResizeVideo()
    {
        Debug.Log("ResizeTexture "+m_iVideoWidth.ToString()+" "+ m_iVideoHeight.ToString());

        // The stored size serves only for this check. The new textures take GetVideoWidth and
        // GetVideoHeight, which Update has just copied into it.
        if (m_iVideoWidth == 0 || m_iVideoHeight == 0)
            return;

        if (m_TextureBGRA != null)
        {
            if (m_textureCacheBGRA != null)
            {
                Destroy(m_textureCacheBGRA);
                m_textureCacheBGRA = null;
            }
            m_textureCacheBGRA = m_TextureBGRA;
            m_TextureBGRA = null;
        }

        if (m_TextureYUV != null)
        {
            if (m_textureCacheYUV != null)
            {
                Destroy(m_textureCacheYUV);
                m_textureCacheYUV = null;
            }
            m_textureCacheYUV = m_TextureYUV;
            m_TextureYUV = null;
        }

        //YUV
        if (m_TextureY != null)
        {
            if (m_textureCacheY != null)
            {
                Destroy(m_textureCacheY);
                m_textureCacheY = null;
            }
            m_textureCacheY = m_TextureY;
            m_TextureY = null;
        }
        if (m_TextureU != null)
        {
            if (m_textureCacheU != null)
            {
                Destroy(m_textureCacheU);
                m_textureCacheU = null;
            }
            m_textureCacheU = m_TextureU;
            m_TextureU = null;
        }

        // Same texture layout as the first pass in Update, but the fast-mode planes keep their
        // default filter and wrap modes here.
        if (m_bPC_FastMode)
        {
            m_TextureYUV = new Texture2D(GetVideoWidth(), GetVideoHeight(), TextureFormat.Alpha8, false);
            m_TextureY = new Texture2D(GetVideoWidth()/2, GetVideoHeight()/2, TextureFormat.Alpha8, false);
            m_TextureU = new Texture2D(GetVideoWidth()/2, GetVideoHeight() / 2, TextureFormat.Alpha8, false);
        }
        else
        {
            if (m_bSupportRockchip)
            {
                m_TextureBGRA = new Texture2D(GetVideoWidth(), GetVideoHeight(), TextureFormat.RGB565, false);
            }
            else
            {
                m_TextureBGRA = new Texture2D(GetVideoWidth(), GetVideoHeight(), TextureFormat.RGBA32, false);
            }
        }
        // In fast mode m_TextureBGRA is null after the retire step above, so this check skips it.
        if (m_TextureBGRA != null)
        {
            m_TextureBGRA.filterMode = FilterMode.Bilinear;
            m_TextureBGRA.wrapMode = TextureWrapMode.Clamp;
        }

        if (m_bPC_FastMode)
        {
            _textureNativeY = m_TextureYUV.GetNativeTexturePtr();
            _textureNativeU = m_TextureY.GetNativeTexturePtr();
            _textureNativeV = m_TextureU.GetNativeTexturePtr();
        }
        else
        {
            _textureNativeBGRA = m_TextureBGRA.GetNativeTexturePtr();
        }
        SetVideoSyncTexture((int)_textureNativeBGRA);
        SetMediaSurfaceInit();
    }

    public void ResizeScreen()
    {
        // Returns unless PLAYING, so a paused video isn't rescaled here.
        if (GetCurrentState() != State.PLAYING)
            return;

        if (GetVideoWidth() <= 0 || GetVideoHeight() <= 0)
            return;

        if (m_objResize != null)
        {
            int iWidth = UnityEngine.Screen.width;
            // Screen height over width, so a 1920x1080 landscape screen gives 0.5625.
            float fWHRatio = (float)UnityEngine.Screen.height / (float)iWidth;

            int videoWidth = GetVideoWidth();
            int videoHeight = GetVideoHeight();
            if (GameManager.airConditioner)
            {
                videoWidth /= 2;
            }

            // fRatio is height over width, so 1920x1080 gives 0.5625. When airConditioner is set, the
            // width is halved first, so the same frame gives 1.125.
            fRatio = (float)videoHeight / (float)videoWidth;

            // Screen ratio over video ratio. Example: a screen at 0.5625 and a 640x480 video at
            // 0.75 give 0.75.
            float fResizeRatio = fWHRatio / fRatio;

            for (int i = 0; i < m_objResize.Length; ++i)
            {      
                if (m_objResize[i] == null)
                    continue;

                if (m_bFullScreen)
                {
                    // Full screen starts from a square scale of 20 over the screen ratio, 35.56 on
                    // a 1920x1080 landscape screen, then may shrink by fResizeRatio in the cases
                    // below.
                    m_objResize[i].transform.localScale = new Vector3(20.0f / fWHRatio, 20.0f / fWHRatio, 1.0f);
                    // Landscape video is scaled down only on a landscape screen, and only when it
                    // is relatively taller than the screen. Example: 640x480 on 1920x1080
                    // multiplies 35.56 by 0.75, giving 26.67.
                    if (fRatio < 1.0f)
                    {
                        if (fWHRatio<1.0f && fRatio > fWHRatio)
                        {
                            m_objResize[i].transform.localScale *= fResizeRatio;
                        }
                        m_ScaleValue = SCALE_VALUE.SCALE_X_TO_Y;
                    }
                    else
                    {
                        //VRbox
                        if (fWHRatio > 1.0f)
                        {
                            // Portrait screen: the video is scaled only when it is at least as
                            // tall relative to its width as the screen.
                            if (fRatio >= fWHRatio)
                            {
                                m_objResize[i].transform.localScale *= fResizeRatio;
                            }
                        }
                        else //normal
                        {
                            m_objResize[i].transform.localScale *= fResizeRatio;
                        }
                        m_ScaleValue = SCALE_VALUE.SCALE_X_TO_Y; 
                    }
                }

                // Any video with more than 0.57 height per width switches to deriving X from Y,
                // overriding the full-screen choice. Example: 0.75 > 0.57, so with Y at 26.67, X
                // becomes 26.67 / 0.75 = 35.56.
                if (fRatio > 0.57f)
                    m_ScaleValue = SCALE_VALUE.SCALE_Y_TO_X;

                // Each rule keeps one axis and sets another from it by fRatio. Example for X to Y:
                // X at 35.56 with a 1920x1080 video gives Y = 35.56 * 0.5625 = 20.
                if (m_ScaleValue == SCALE_VALUE.SCALE_X_TO_Y)
                {
                    m_objResize[i].transform.localScale = new Vector3(m_objResize[i].transform.localScale.x, m_objResize[i].transform.localScale.x * fRatio, m_objResize[i].transform.localScale.z);
                }
                else if (m_ScaleValue == SCALE_VALUE.SCALE_X_TO_Y_2)
                {
                    m_objResize[i].transform.localScale = new Vector3(m_objResize[i].transform.localScale.x, m_objResize[i].transform.localScale.x * fRatio / 2.0f, m_objResize[i].transform.localScale.z);
                }
                else if (m_ScaleValue == SCALE_VALUE.SCALE_X_TO_Z)
                {
                    m_objResize[i].transform.localScale = new Vector3(m_objResize[i].transform.localScale.x, m_objResize[i].transform.localScale.y, m_objResize[i].transform.localScale.x * fRatio);
                }
                else if (m_ScaleValue == SCALE_VALUE.SCALE_Y_TO_X)
                {
                    m_objResize[i].transform.localScale = new Vector3((m_objResize[i].transform.localScale.y / fRatio), m_objResize[i].transform.localScale.y, m_objResize[i].transform.localScale.z);
                }
                else if (m_ScaleValue == SCALE_VALUE.SCALE_Y_TO_Z)
                {
                    m_objResize[i].transform.localScale = new Vector3(m_objResize[i].transform.localScale.x, m_objResize[i].transform.localScale.y, m_objResize[i].transform.localScale.y / fRatio);
                }
                else if (m_ScaleValue == SCALE_VALUE.SCALE_Z_TO_X)
                {
                    m_objResize[i].transform.localScale = new Vector3(m_objResize[i].transform.localScale.z * fRatio, m_objResize[i].transform.localScale.y, m_objResize[i].transform.localScale.z);
                }
                else if (m_ScaleValue == SCALE_VALUE.SCALE_Z_TO_Y)
                {
                    m_objResize[i].transform.localScale = new Vector3(m_objResize[i].transform.localScale.x, m_objResize[i].transform.localScale.z * fRatio, m_objResize[i].transform.localScale.z);
                }
                else
                {
                    m_objResize[i].transform.localScale = new Vector3(m_objResize[i].transform.localScale.x, m_objResize[i].transform.localScale.y, m_objResize[i].transform.localScale.z);
                }           
            }
        }
        OnScreenSizeChange();
    }

    /// <summary>
    /// Builds text for both codes, logs it as an error, then raises the delegate and the
    /// UnityEvent. GetErrorCode and GetErrorCodeExtra both return 0, which no member names, so from
    /// the calls shown the text is "Unknown error 0 Unknown error 0".
    /// </summary>
    void OnError(MEDIA_ERROR iCode, MEDIA_ERROR iCodeExtra)
    {
        string strError = "";
        switch (iCode)
        {
            case MEDIA_ERROR.MEDIA_ERROR_SERVER_DIED: strError = "MEDIA_ERROR_SERVER_DIED"; break;
            case MEDIA_ERROR.MEDIA_ERROR_UNKNOWN: strError = "MEDIA_ERROR_UNKNOWN"; break;
            case MEDIA_ERROR.MEDIA_ERROR_NOT_VALID_FOR_PROGRESSIVE_PLAYBACK: strError = "MEDIA_ERROR_NOT_VALID_FOR_PROGRESSIVE_PLAYBACK"; break;
            default:
                strError = "Unknown error " + iCode;
                break;
        }

        strError += " ";

        switch (iCodeExtra)
        {
            case MEDIA_ERROR.MEDIA_ERROR_IO: strError += "MEDIA_ERROR_IO"; break;
            case MEDIA_ERROR.MEDIA_ERROR_MALFORMED: strError += "MEDIA_ERROR_MALFORMED"; break;
            case MEDIA_ERROR.MEDIA_ERROR_TIMED_OUT: strError += "MEDIA_ERROR_TIMED_OUT"; break;
            case MEDIA_ERROR.MEDIA_ERROR_UNSUPPORTED: strError += "MEDIA_ERROR_UNSUPPORTED"; break;
            default:
                strError += "Unknown error " + iCodeExtra;
                break;
        }

        UnityEngine.Debug.LogError(strError);

        if (OnVideoError != null)
            OnVideoError(iCode, iCodeExtra);

        if (m_eventOnVideoError != null)
            m_eventOnVideoError.Invoke();
    }
    #endregion
    void OnDestroy()
    {
        // Frees decoder state first, then textures, then stops any threads still alive and
        // releases the plugin's play ID.
        ResourceRelease();
        ResizeReleaseTexture();

        Deinitialize();
    }

    void OnApplicationPause(bool bPause)
    {
        UnityEngine.Debug.Log("ApplicationPause : " + bPause.ToString());

        // Nothing to do while READY or NOT_READY unless a seek is flagged.
        if (!m_bIsSeek && !m_bPendingSeek && (m_State == State.READY || m_State == State.NOT_READY))
        {
            return;
        }

        if (bPause)
        {
            // If the video was already paused, a seek is flagged for the READY branch of Update.
            // On resume SetUnPause plays any PAUSED video, including one the user paused.
            if (m_State == State.PAUSED)
            {
                m_bPendingSeek = true;
            }
            SetPause();
            return;
        }
        SetUnPause();
    }
    #region MediaFunc
    /// <summary>
    /// You can check current MoviePlayer state.
    /// </summary>
    /// <returns></returns>
    /// <remarks>
    /// State_READY can call Play() , Pause() and Stop() <br>
    /// State_End  can call Stop() only. <br>
    /// </remarks>
    public State GetCurrentState()
    {
        return m_State;
    }

    /// <summary>
    ///  return current movie`s Texture
    /// </summary>
    /// <remarks>
    /// you can use this texture like any 2DTexture.
    /// </remarks>
    /// <returns></returns>
    /// \code
    /// 	this.GetComponent<Renderer>().material.mainTexture = scrMedia.GetTexture();
    /// \endcode 
    public Texture2D GetTexture()
    {
       return m_TextureBGRA;     
    }

    /// <summary>
    /// Movie Play
    /// </summary>
    /// <remarks>
    /// works when State_READY
    /// </remarks>
    public void Play()
    {
        // Dispatches by state: resume from PAUSED; reopen from STOPPED, since Stop released the
        // decoder; restart from 0 from READY or END; and from NOT_READY, load the current name and
        // defer the start to the READY branch in Update.
        if (m_bInit == false)
            return;
        if (m_State == State.PAUSED)
        {
            SetUnPause();
            return;
        }
        if (m_State == State.STOPPED)
        {
            Load(m_strFileName);
            return;
        }
        if (m_State == State.READY || m_State == State.STOPPED || m_State == State.END)
        {
            SetPlay(0);
            return;
        }
        if (m_State == State.NOT_READY)
        {
            if (string.IsNullOrEmpty(m_strFileName) == false)
            {
                Load(m_strFileName);
            }
            m_bStartCoroutine = true;
        }
    }

    /// <summary>
    /// Movie Stop
    /// </summary>
    /// <remarks>
    /// Stop and return to the beginning
    /// </remarks>
    public void Stop()
    {
        if (m_bInit == false)
            return;
        // Pauses audio before the release. The state ends as STOPPED, so Play reopens the file.
        if (m_State == State.PLAYING)
        {
            SetPause();
        }
        UnLoadVideo();
        m_State = State.STOPPED;
        m_iCurrentSeekPosition = 0;
    }

    /// <summary>
    /// Movie Pause
    /// </summary>
    /// <remarks>
    /// Pause movie (State_READY or State_PLAYING)
    /// </remarks>
    public void Pause()
    {
        if (m_bInit == false)
            return;
        if (m_State == State.PLAYING)
        {
            SetPause();
            m_State = State.PAUSED;
        }
    }

    /// <summary>
    /// Prepare the video. (This is needed when you use video offline)
    /// </summary>
    /// <param name="strFileName">Local video filename </param>   
    public void Load(string strFileName)
    {
        // Releases any current video before opening. If SetFileName is refused because an open is
        // running, nothing here reports it.
        if (m_bInit == false)
            Initialize();

        if (GetCurrentState() != State.NOT_READY)
            UnLoadVideo();

        this.m_bReady = false;
        this.m_bResize = false;
        m_strFileName = strFileName;

        if (m_bInit == false)
            return;

        SetFileName(strFileName, 0);
        // Stays NOT_READY until OpenMovie sets READY on the open thread.
        m_State = State.NOT_READY;
    }

    /// <summary>
    /// Set volume
    /// </summary>
    /// <param name="a">target volume </param>   
    public void SetVolume(float a)
    {
        m_fVolume = a;

        // Outside these states the volume is only stored. The READY branch of Update applies it,
        // and a new AudioSource takes it when created.
        if (m_State == State.PLAYING || m_State == State.PAUSED || m_State == State.END || m_State == State.READY || m_State == State.STOPPED)
        {
            SetVolume_Plugin(a);
        }
    }

    /// <summary>
    /// Get Current position (millisecond)
    /// </summary>
    /// <returns></returns>
    public int GetSeekPosition()
    {
        // m_iCurrentSeekPosition is refreshed at the end of each Update's playing branch from
        // time_start.
        if (m_State == State.PLAYING || m_State == State.PAUSED || m_State == State.END)
        {
            return m_iCurrentSeekPosition;
        }
        return 0;
    }

    /// <summary>
    /// Set time (millisecond, you can call while Playing)
    /// </summary>
    /// <param name="iSeek"></param>
    /// <returns></returns>
    public void SeekTo(int iSeek)
    {
        if (m_bInit == false)
            return;

        // Outside PLAYING, READY and PAUSED the seek is ignored.
        if (m_State == State.PLAYING || m_State == State.READY || m_State == State.PAUSED)
            SeekPosition(iSeek);
    }

    /// <summary>
    /// Set a speed.
    /// </summary>
    /// <returns></returns>
    public void SetSpeed(float a)
    {
        // While playing or paused, Update's queue rule may replace m_fSpeed again when the queue
        // is above 40 or below 15. The audio pitch keeps the value given here.
        if (m_State == State.PLAYING || m_State == State.READY || m_State == State.PAUSED || m_State == State.END || m_State == State.STOPPED)
        {
            m_fSpeed = a;
            SetSpeed_Plugin(a);
        }
    }

    /// <summary>
    /// Get total time of this movie (milisecond)
    /// </summary>
    /// <returns></returns>
    public int GetDuration()
    {
        if (m_State == State.PLAYING || m_State == State.PAUSED || m_State == State.END || m_State == State.READY || m_State == State.STOPPED)
        {
            return GetDuration_Plugin();
        }
        return 0;
    }

    /// <summary>
    /// Get Current position (percent, 0.0 ~ 1.0)
    /// </summary>
    /// <returns></returns>
    public float GetSeekPositionPer()
    {
        if (m_State == State.PLAYING || m_State == State.PAUSED || m_State == State.END || m_State == State.READY || m_State == State.STOPPED)
        {
            // Example: position 30000 ms of 120000 ms gives 0.25. In READY and STOPPED,
            // GetSeekPosition returns 0, so this returns 0 too.
            if (GetDuration() == 0)
                return 0.0f;
            return (float)GetSeekPosition() / (float)GetDuration();
        }
        return 0.0f;
    }

    /// <summary>
    /// Set time  (0.0 ~ 1.0)
    /// </summary>
    /// <returns></returns>
    public void SeekPositionPer(float a)
    {
        if (m_State == State.PLAYING || m_State == State.PAUSED || m_State == State.END || m_State == State.READY || m_State == State.STOPPED)
        {
            if (GetDuration() == 0)
                return;
            // Example: 0.5 of a 120000 ms video seeks to 60000 ms. SeekTo then applies its own,
            // narrower state check.
            SeekTo((int)((float)GetDuration() * a));
        }
    }

    /// <summary>
    /// Get remaining the amount of buffered data (0 ~ 100)
    /// </summary>
    /// <returns></returns>
    public int GetBufferedData()
    {
        if (m_State == State.PLAYING || m_State == State.PAUSED || m_State == State.END || m_State == State.READY)
        {   
            return GetBufferStatus();
        }
        return 0;
    }

    /// <summary>
    ///  Get Width of this movie
    /// </summary>
    /// <returns></returns>
    public int GetVideoWidth()
    {
        return GetVideoWidth_plugin();
    }

    /// <summary>
    ///  Get Height of this movie
    /// </summary>
    /// <returns></returns>
    public int GetVideoHeight()
    {
        return GetVideoHeight_plugin();
    }

    /// <summary>
    /// Delete all data from memory.(material, video)
    /// </summary>
    public void UnLoadVideo()
    {
        if (m_bInit == false)
            return;

        // Clearing m_bResize makes the next video build fresh textures.
        m_bResize = false;
        ResourceRelease();
        m_State = State.NOT_READY;
    }

    /// <summary>
    /// for Only Android ...
    /// </summary>
    public void SetMaxBufferSize(int a)
    {
        setPlayerBuflen(a);
    }

    /// <summary>
    /// IF change GPU speed test mode
    /// </summary>
    /// <returns>Clock seconds to process a frame </returns> 
    public int[] GetMediaStatus()
    {
        return GetCSeconds();
    }
    #endregion
    #region Member Function
    void Deinitialize()
    {
        // Aborts each worker thread in a loop until it has stopped, then shuts down FFmpeg
        // networking and returns the play ID to the plugin.
        if(_playThread!=null)
        {
            while (_playThread.IsAlive)
            {
                _playThread.Abort();
            }
            _playThread = null;
        }
        if (_decodingThread != null)
        {
            while (_decodingThread.IsAlive)
            {
                _decodingThread.Abort();
            }
            _decodingThread = null;
        }
        if (_playThread0 != null)
        {
            while (_playThread0.IsAlive)
            {
                _playThread0.Abort();
            }
            _playThread0 = null;
        }
        ffmpeg.avformat_network_deinit();
        ReleaseTexture(m_iPlayID);
    }

    unsafe void ResourceRelease()
    {
        // Returns early in NOT_READY, which makes a second release after an unload do nothing. The
        // state is switched before anything is freed.
        if (m_State == State.NOT_READY)
            return;

        m_State = State.NOT_READY; //avoid Video bgm link error..

        // m_bStop makes ThreadOnDecoding leave its loop, and Join waits for that, so the thread is
        // done with the contexts freed below.
        m_bStop = true;
        yuvFlag = false;
        if (_playThread0 != null)
        {
            _playThread0.Join();
            _playThread0 = null;
        }

        if (listData != null)
        {
            listData.Clear();
            listData = null;
        }
        if (queueData != null)
        {
            queueData.Clear();
            queueData = null;
        }
        if (listLength != null)
        {
            listLength.Clear();
            listLength = null;
        }
        if (listLengeth2 != null)
        {
            listLengeth2.Clear();
            listLengeth2 = null;
        }
        if (queuePTS != null)
        {
            queuePTS.Clear();
            queuePTS = null;
        }
        time_start = 0;
        pts = 0;

        // video_dec_pkt may still hold a packet that audio_thread dequeued.
        if (video_dec_pkt != null)
        {
            ffmpeg.av_free_packet(video_dec_pkt);
            Marshal.FreeCoTaskMem((IntPtr)video_dec_pkt);
            video_dec_pkt = null;
        }
        //memory
        int length = m_vpktDecode.Count;
        // Drains the count taken before the loop. Each packet needs av_free_packet for its data
        // and FreeCoTaskMem for the struct allocated in Decoding.
        for (var i = 0; i < length; i++)
        {
            if (m_vpktDecode.Count > 0) //last memory
                video_dec_pkt = (AVPacket*)m_vpktDecode.Dequeue();

            if (video_dec_pkt != null)
            {
                ffmpeg.av_free_packet(video_dec_pkt);
                Marshal.FreeCoTaskMem((IntPtr)video_dec_pkt);
                video_dec_pkt = null;
            }
        }

        length = m_vpktAudioDecode.Count;
        for (var i = 0; i < length; i++)
        {
            if (m_vpktAudioDecode.Count > 0) //last memory
                video_dec_pkt = (AVPacket*)m_vpktAudioDecode.Dequeue();

            if (video_dec_pkt != null)
            {
                ffmpeg.av_free_packet(video_dec_pkt);
                Marshal.FreeCoTaskMem((IntPtr)video_dec_pkt);
                video_dec_pkt = null;
            }
        }

        if (pOri_Frame != null)
        {
            ffmpeg.av_free(pOri_Frame);
            pOri_Frame = null;
        }
        if (video_out_buffer != null)
        {
            ffmpeg.av_free(video_out_buffer);
            video_out_buffer = null;
        }
        if (video_Sws_context != null)
        {
            ffmpeg.sws_freeContext(video_Sws_context);
            video_Sws_context = null;
        }
        if (video_dec_frame != null)
        {
            ffmpeg.av_free(video_dec_frame);
            video_dec_frame = null;
        }
        if (audio_dec_frame != null)
        {
            ffmpeg.av_free(audio_dec_frame);
        }
        audio_dec_frame = null;

        // The codec contexts come from the streams, so they are closed here and not freed
        // separately.
        if (video_dec_ctx != null)
            ffmpeg.avcodec_close(video_dec_ctx);
        video_dec_ctx = null;

        if (audio_dec_ctx != null)
            ffmpeg.avcodec_close(audio_dec_ctx);
        audio_dec_ctx = null;

        if (video_fctx != null)
        {
            AVFormatContext* pFormatContextTemp = video_fctx;
            // avformat_close_input takes a pointer to the pointer and clears it, hence the
            // temporary.
            ffmpeg.avformat_close_input(&pFormatContextTemp);
        }
        video_fctx = null;

        if (m_audioPlayer != null)
        {
            m_audioPlayer.Stop();
        }
        if (m_audioClip != null)
        {
            Destroy(m_audioClip);
            m_audioClip = null;
        }        

        // Cleared so that threads started for the next video don't stop at once.
        m_bStop = false;
    }

    unsafe int ffmpeg_interruptCB(void* a)
    {
        return 0;
    }

    /// <summary>
    /// Static so FFmpeg can call it through the kept delegate without an instance; it reads only
    /// static state. Returns 1 to abort blocking I/O. Example: now 40.0 s with the last frame read
    /// at 29.5 s gives 10.5 &gt; 10, so I/O aborts.
    /// </summary>
    public static int IOContextInterruptCB(IntPtr opaque)
    {
        if (currentTimeVideoCheck - lastFrameReadTime > 10.0f)
            return 1;
        if (bEnd)
            return 1;
        return 0;
    }

    unsafe bool SetFileName(string strFile, int iStart)
    {
        // One open at a time: while OpenMovie runs, the call is refused and returns false.
        if (_playThread != null)
            return false;
        m_bSetFilename = true;

        if (m_vpktDecode == null)
            m_vpktDecode = new Queue<IntPtr>();
        if (m_vpktAudioDecode == null)
            m_vpktAudioDecode = new Queue<IntPtr>();

        // Resets the clock and the audio index. m_bSeek lets the first audio frame set both from
        // its timestamp.
        time_start = 0;
        pts = 0;
        _faudioindex = 0;
        s_iBufferCount = 0;
        m_bSeek = true;
        bEnd = false;
        m_bDecodeEnd = false;

        if (m_audioPlayer != null)
        {
            m_audioPlayer.Stop();
            m_audioPlayer.time = 0;
        }
        if (m_audioClip != null)
        {
            Destroy(m_audioClip);
            m_audioClip = null;
        }
        // The format context is allocated here so OpenMovie can set its interrupt callback before
        // opening.
        video_fctx = ffmpeg.avformat_alloc_context();

        //media prefix local
        if (strFile.Contains("://") == false)
        {
            // A name without a scheme is taken relative to StreamingAssets, so "clip.mp4" becomes
            // the streaming assets path plus "/clip.mp4". A file scheme is stripped to leave a
            // plain path, and other schemes pass to FFmpeg unchanged.
            strFile = Application.streamingAssetsPath + "/" + strFile;
            Debug.Log(strFile);
        }
        else if (strFile.Contains("file://")) //IOS
        {
            strFile = strFile.Replace("file://", "");
        }

        s_platform = SystemInfo.graphicsDeviceType;

        // OpenMovie runs on its own thread and clears _playThread when it finishes or fails.
        _playThread = new Thread(() => { OpenMovie(strFile); });

        _playThread.Priority = System.Threading.ThreadPriority.AboveNormal;
        _playThread.IsBackground = true;
        _playThread.Start();

        return true;
    }

    /// <summary>
    /// FFmpeg holds only a native pointer to the interrupt callback, so the delegate behind it is
    /// kept here for the life of the process.
    /// </summary>
    private static readonly AVIOInterruptCBDelegate s_interruptCallback = IOContextInterruptCB;

    /// <summary>
    /// Runs on the open thread started by SetFileName. It opens the source, picks its video and
    /// audio streams, opens their decoders and prepares the frames, the conversion buffer and the
    /// queues that the decode threads fill. A source that can't be opened, or has no video that
    /// can be decoded, ends in the error state and is reported through OnError.
    /// </summary>
    unsafe void OpenMovie(string strFile)
    {
        // The interrupt callback aborts I/O 10 s after the last frame read, so opening gets 10 s
        // from now.
        lastFrameReadTime = currentTimeVideoCheck;
        _interruptCallback = Marshal.GetFunctionPointerForDelegate(s_interruptCallback);
        video_fctx->interrupt_callback.callback = _interruptCallback;

        // On failure avformat_open_input frees the context and clears the pointer passed in.
        AVFormatContext* pFormatContext = video_fctx;
        int ret = ffmpeg.avformat_open_input(&pFormatContext, strFile, null, null);
        video_fctx = pFormatContext;
        if (ret >= 0)
            ret = ffmpeg.avformat_find_stream_info(video_fctx, null);

        AVCodec* codec = null;
        if (ret >= 0)
            ret = stream_video_index = ffmpeg.av_find_best_stream(video_fctx, AVMediaType.AVMEDIA_TYPE_VIDEO, -1, -1, &codec, 0);
        if (ret >= 0)
        {
            video_stream = video_fctx->streams[stream_video_index];
            // Uses the stream's own codec context, so the release code only closes it.
            video_dec_ctx = video_stream->codec;
            ret = ffmpeg.avcodec_open2(video_dec_ctx, codec, null);
        }
        if (ret < 0)
        {
            sbyte* strError = stackalloc sbyte[256];
            ffmpeg.av_strerror(ret, strError, 256);
            LogIt("Open " + strFile + " : " + new string(strError));
            // _playThread is cleared before the error is reported, so a handler may load again.
            m_State = State.ERROR;
            _playThread = null;
            OnError((MEDIA_ERROR)GetErrorCode(), (MEDIA_ERROR)GetErrorCodeExtra());
            return;
        }

        // Audio is optional. Without an audio stream or decoder video_audio_stream stays null, and
        // audio_thread drops every packet.
        video_audio_stream = null;
        // Passing the video index as the related stream lets FFmpeg prefer audio tied to that
        // video. The codec pointer is reused to receive the audio decoder.
        stream_audio_index = ffmpeg.av_find_best_stream(video_fctx, AVMediaType.AVMEDIA_TYPE_AUDIO, -1, stream_video_index, &codec, 0);
        if (stream_audio_index >= 0 && ffmpeg.avcodec_open2(video_fctx->streams[stream_audio_index]->codec, codec, null) >= 0)
        {
            video_audio_stream = video_fctx->streams[stream_audio_index];
            audio_dec_ctx = video_audio_stream->codec;
        }
        video_dec_frame = ffmpeg.av_frame_alloc();
        audio_dec_frame = ffmpeg.av_frame_alloc();

        // Pictures are converted to the layout of the textures that Update creates: packed RGBA,
        // or in fast mode the Y, U and V planes one after another. pOri_Frame keeps the size and
        // format of the converted picture for DecodeAudio.
        int width = video_dec_ctx->width;
        int height = video_dec_ctx->height;
        AVPixelFormat format = m_bPC_FastMode ? AVPixelFormat.AV_PIX_FMT_YUV420P : AVPixelFormat.AV_PIX_FMT_RGBA;
        pOri_Frame = ffmpeg.av_frame_alloc();
        pOri_Frame->width = width;
        pOri_Frame->height = height;
        pOri_Frame->format = (int)format;
        // Alignment 1 packs rows without padding, the same size DecodeAudio uses for each managed
        // copy. Example: 1920x1080 needs 8294400 bytes in RGBA and 3110400 bytes in YUV420P.
        video_out_buffer = (sbyte*)ffmpeg.av_malloc((ulong)ffmpeg.av_image_get_buffer_size(format, width, height, 1));
        ffmpeg.av_image_fill_arrays(&pOri_Frame->data0, pOri_Frame->linesize, video_out_buffer, format, width, height, 1);
        // Source and target sizes match, so the conversion only changes the pixel format.
        video_Sws_context = ffmpeg.sws_getContext(width, height, video_dec_ctx->pix_fmt, width, height, format, ffmpeg.SWS_BILINEAR, null, null, null);

        // Recreated on each open. ResourceRelease sets them to null.
        queueData = new Queue<byte[]>();
        queuePTS = new Queue<float>();
        listData = new List<float[]>();
        listLength = new List<double>();
        listLengeth2 = new List<double>();

        // The first uploaded frame raises OnVideoFirstFrameReady. From READY, Play starts
        // playback, and clearing _playThread lets the update loop start the decode threads.
        m_bFirstFrame = true;
        m_bReady = true;
        m_State = State.READY;
        _playThread = null;
    }

    /// <summary>
    /// Frees the same decoder objects as ResourceRelease, but leaves threads, queued packets, audio
    /// objects and state alone.
    /// </summary>
    unsafe void ReleaseDecoder()
    {
        if (listData != null)
            listData.Clear();
        if (queueData != null)
            queueData.Clear();
        if (listLength != null)
            listLength.Clear();
        if (listLengeth2 != null)
            listLengeth2.Clear();
        if (queuePTS != null)
            queuePTS.Clear();

        time_start = 0;
        pts = 0;

        if (video_dec_pkt != null)
        {
            ffmpeg.av_free_packet(video_dec_pkt);
            Marshal.FreeCoTaskMem((IntPtr)video_dec_pkt);
            video_dec_pkt = null;
        }

        if (pOri_Frame != null)
        {
            ffmpeg.av_free(pOri_Frame);
            pOri_Frame = null;
        }
        if (video_out_buffer != null)
        {
            ffmpeg.av_free(video_out_buffer);
            video_out_buffer = null;
        }
        if (video_Sws_context != null)
        {
            ffmpeg.sws_freeContext(video_Sws_context);
            video_Sws_context = null;
        }
        if (video_dec_frame != null)
        {
            ffmpeg.av_free(video_dec_frame);
            video_dec_frame = null;
        }
        if (audio_dec_frame != null)
        {
            ffmpeg.av_free(audio_dec_frame);
        }
        audio_dec_frame = null;

        if (video_dec_ctx != null)
            ffmpeg.avcodec_close(video_dec_ctx);
        video_dec_ctx = null;

        if (audio_dec_ctx != null)
            ffmpeg.avcodec_close(audio_dec_ctx);
        audio_dec_ctx = null;

        if (video_fctx != null)
        {
            AVFormatContext* pFormatContextTemp = video_fctx;
            ffmpeg.avformat_close_input(&pFormatContextTemp);
        }
        video_fctx = null;
    }

    /// <summary>
    /// Walks FFmpeg's registered hardware accelerators and returns the first one for this codec and
    /// pixel format, or null.
    /// </summary>
    unsafe AVHWAccel* HWdeviceSupport(AVCodecID codec_id, AVPixelFormat pix_fmt)
    {
        AVHWAccel* c = null;
        while ((c = ffmpeg.av_hwaccel_next(c)) != null)
        {
            if (c->id == codec_id && c->pix_fmt == pix_fmt)
            {
                return c;
            }
        }
        return null;
    }

    public void SetPauseEnd()
    {
        // OpenPlay clears this again once the frame queue exists.
        m_bWaitingFrameDecoding = true;
    }

    private static double av_q2d(AVRational a)
    {
        // Converts a rational to a double. Example: a time base of 1/90000 turns timestamp 900000
        // into 10 s.
        return (double)a.num / (double)a.den;
    }

    private static void LogIt(string a)
    {
        UnityEngine.Debug.Log("EasyMovieTexture: " + a);
    }

    #endregion

    /// <summary>
    /// Reading and decoding loop on _playThread0. Each pass reads at most one packet, decodes at
    /// most one video packet and up to two non-video packets, then sleeps 1 ms. It runs until bEnd
    /// or m_bStop is set.
    /// </summary>
    void ThreadOnDecoding()
    {
        while (!bEnd)
        {
            if (m_bStop)
                break;
            // queueData exists only after OpenMovie, and reading pauses while 256 or more video
            // packets wait.
            if (queueData != null && m_vpktDecode.Count < iQueueSize)
            {
                Decoding();
            }

            if (!bEnd)
            {
                try
                {
                    DecodeAudio();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.Log("Exception " + e.StackTrace);
                }

                audio_thread();
                audio_thread();
                Thread.Sleep(1);
            }
        }
        UnityEngine.Debug.Log("thread 2 end1 ");
        // Marks the loop as finished for CoMonoDestroy and clears GameManager.practice_Sim.
        decoded = true;
        GameManager.practice_Sim = false;
        UnityEngine.Debug.Log("thread 2 end ");
    }

    /// <summary>
    /// Check RenderThread 
    /// </summary>
    void OpenPlay()
    {
        // Returns at once if the end flag is set. Otherwise it polls every 5 ms until decoding is
        // marked ended, the state is ERROR or a stop is requested, clearing
        // m_bWaitingFrameDecoding once frames can be queued; it then waits for the video packet
        // queue to empty before clearing the end mark.
        if (bEnd)
        {
            return;
        }
        while (!m_bDecodeEnd)
        {
            if (m_State == State.ERROR)
                break;
            if (m_bStop)
                return;
            if (queueData != null && m_bWaitingFrameDecoding)
                m_bWaitingFrameDecoding = false;
            Thread.Sleep(5);
        }
        while (m_bDecodeEnd)
        {
            if (m_bStop)
                return;
            if (m_vpktDecode.Count == 0)
            {
                UnityEngine.Debug.Log("End");
                m_bDecodeEnd = false;
                return;
            }
        }
    }

    unsafe void Decoding()
    {
        // After the end mark, no more packets are read. The mark is cleared once the video queue
        // is empty.
        if (m_bDecodeEnd)
        {
            if (m_vpktDecode.Count == 0)
            {
                UnityEngine.Debug.Log("End");
                m_bDecodeEnd = false;
            }
            return;
        }

        // The packet struct is allocated in unmanaged memory so its pointer can sit in a queue as
        // an IntPtr. Whoever dequeues it frees it.
        AVPacket* pkt = (AVPacket*)Marshal.AllocCoTaskMem(sizeof(AVPacket));
        ffmpeg.av_init_packet(pkt);

        #region Packet Search
        // Can block on network input until data arrives or the interrupt callback aborts it.
        int ret = ffmpeg.av_read_frame(video_fctx, pkt);

        if (bEnd)
        {
            UnityEngine.Debug.Log("MediaPlayer Out of av_read_frame");
            return;
        }
        // A negative result, from end of input, an error or an abort, frees the packet; the next
        // pass tries again.
        if (ret < 0)
        {
            if (pkt != null)
            {
                ffmpeg.av_free_packet(pkt);
                Marshal.FreeCoTaskMem((IntPtr)pkt);
                pkt = null;
                return;
            }
        }
        else
        {
            // Video packets go to one queue and every other packet to the second, where
            // audio_thread keeps only those of the audio stream.
            if (pkt->stream_index == stream_video_index)
            {
                lock (m_vpktDecode)
                {
                    m_vpktDecode.Enqueue((IntPtr)pkt);
                }
            }
            else
            {
                lock (m_vpktAudioDecode)
                {
                    m_vpktAudioDecode.Enqueue((IntPtr)pkt);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Runs on the decode thread after each read. In spite of its name it decodes the video, since
    /// audio_thread decodes the audio: it takes the next packet of the video queue and, once a
    /// picture is complete, converts it to the layout set up in OpenMovie and queues the bytes and
    /// their time in seconds for UpdateVideoToTexture.
    /// </summary>
    unsafe void DecodeAudio()
    {
        AVPacket* pkt = null;
        // Dequeued under the same lock that Decoding takes when enqueuing.
        lock (m_vpktDecode)
        {
            if (m_vpktDecode.Count > 0)
                pkt = (AVPacket*)m_vpktDecode.Dequeue();
        }
        if (pkt == null)
            return;

        int got_picture = 0;
        // A packet may not complete a picture. Only a complete picture is converted and queued.
        if (ffmpeg.avcodec_decode_video2(video_dec_ctx, video_dec_frame, &got_picture, pkt) >= 0 && got_picture == 1)
        {
            ffmpeg.sws_scale(video_Sws_context, &video_dec_frame->data0, video_dec_frame->linesize, 0, pOri_Frame->height, &pOri_Frame->data0, pOri_Frame->linesize);
            // Copied out because the next conversion overwrites video_out_buffer.
            byte[] frame = new byte[ffmpeg.av_image_get_buffer_size((AVPixelFormat)pOri_Frame->format, pOri_Frame->width, pOri_Frame->height, 1)];
            Marshal.Copy((IntPtr)video_out_buffer, frame, 0, frame.Length);

            // As for audio, a dts of long.MinValue means no timestamp, and the time falls back to 0.
            double framePTS = 0;
            if (pkt->dts != long.MinValue)
                framePTS = ffmpeg.av_frame_get_best_effort_timestamp(video_dec_frame) * av_q2d(video_stream->time_base);

            lock (queueData)
            {
                queueData.Enqueue(frame);
                queuePTS.Enqueue((float)framePTS);
            }
            // Time.time can't be read off the main thread, so the time of the last Update stands in.
            // This keeps the I/O interrupt and the disconnect check in Update from firing.
            lastFrameReadTime = currentTimeVideoCheck;
            lastFrameAddedTime = currentTimeVideoCheck;
        }
        // The packet is freed here whether or not it gave a picture.
        ffmpeg.av_free_packet(pkt);
        Marshal.FreeCoTaskMem((IntPtr)pkt);
    }

    unsafe void audio_thread()
    {
        // Decodes at most one queued non-video packet into interleaved floats and appends them,
        // with their sample index and time, to the audio lists. Returns while PAUSED, so those
        // packets wait in their queue.
        int got_sound = 0;

        if (m_State == State.PAUSED)
        {
            return;
        }

        lock (m_vpktAudioDecode)
        {
            if (m_vpktAudioDecode.Count > 0)
            {
                video_dec_pkt = (AVPacket*)m_vpktAudioDecode.Dequeue();
            }
        }
        // Packets from other streams, packets when there is no audio decoder, and packets that
        // don't complete a frame are skipped and freed below.
        if (video_dec_pkt != null && video_audio_stream != null && video_dec_pkt->stream_index == stream_audio_index
            && ffmpeg.avcodec_decode_audio4(audio_dec_ctx, audio_dec_frame, &got_sound, video_dec_pkt) >= 0 && got_sound == 1)
        {
            // size is in the decoder's own sample format; size2 is the same samples as 32-bit
            // floats. Example: stereo with 1024 samples gives 1024 * 2 * 4 = 8192 bytes, or 2048
            // floats.
            int size = ffmpeg.av_samples_get_buffer_size(null, audio_dec_ctx->channels,
                audio_dec_frame->nb_samples, audio_dec_ctx->sample_fmt, 1);
            int size2 = ffmpeg.av_samples_get_buffer_size(null, audio_dec_ctx->channels,
                audio_dec_frame->nb_samples, AVSampleFormat.AV_SAMPLE_FMT_FLT, 1);
            var pSample = (sbyte*)Marshal.AllocCoTaskMem(size2);
            byte[] ba;
            long t;

            SwrContext* vs = null;

            // A layout of 0 means unknown, so the default layout for the channel count is used.
            // Input and output keep the same layout and rate, so the resampler only converts
            // samples to interleaved float.
            if (audio_dec_ctx->channel_layout == 0)
            {
                t = ffmpeg.av_get_default_channel_layout(audio_dec_ctx->channels);
                vs = ffmpeg.swr_alloc_set_opts(null, t, AVSampleFormat.AV_SAMPLE_FMT_FLT, audio_dec_ctx->sample_rate,
                    t, audio_dec_ctx->sample_fmt, audio_dec_ctx->sample_rate, 0, null);
            }
            else
            {
                vs = ffmpeg.swr_alloc_set_opts(null, (long)audio_dec_ctx->channel_layout, AVSampleFormat.AV_SAMPLE_FMT_FLT, audio_dec_ctx->sample_rate,
                    (long)audio_dec_ctx->channel_layout, audio_dec_ctx->sample_fmt, audio_dec_ctx->sample_rate, 0, null);
            }

            int error = 0;
            if ((error = ffmpeg.swr_init(vs)) < 0)
            {
                UnityEngine.Debug.Log("error " + error.ToString());
            }
            // A converter is built and freed for each packet.
            ffmpeg.swr_convert(vs, &pSample, size2, audio_dec_frame->extended_data, audio_dec_frame->nb_samples);
            var pA = pSample;

            IntPtr a = new IntPtr(pA);
            ba = new byte[size2];
            Marshal.Copy(a, ba, 0, size2);
            if (video_dec_pkt->dts != long.MinValue)
            {
                audioLastPTS = ffmpeg.av_frame_get_best_effort_timestamp(audio_dec_frame);
            }
            else
            {
                audioLastPTS = 0;
            }
            audioLastPTS *= av_q2d(video_audio_stream->time_base);

            // On the first audio after a seek or open, the sample index becomes time times rate,
            // so 12.5 s at 48000 Hz gives 600000, and the clock jumps to the audio time.
            if (m_bSeek == true)
            {
                double l = (audioLastPTS * audio_dec_frame->sample_rate);
                _faudioindex = (long)l;
                UnityEngine.Debug.Log("seek UpdateSound" + time_start.ToString() + "  " + audioLastPTS.ToString());
                time_start = (float)audioLastPTS;
                pts = time_start;
                m_bSeek = false;
            }

            // The clip is 300 s long, so each time audio passes another 300 s mark, the index is
            // pulled back by 300 s of samples. Example: 305 s at 48000 Hz subtracts 14400000 once,
            // and s_iBufferCount becomes 1.
            while (audioLastPTS > 300f * (s_iBufferCount + 1))
            {
                _faudioindex -= (long)(300d * audio_dec_frame->sample_rate);
                s_iBufferCount++;
            }

            // Reinterprets the bytes as floats, 4 bytes each.
            audio_chunk = new float[ba.Length / 4];
            Buffer.BlockCopy(ba, 0, audio_chunk, 0, ba.Length);
            // Locks in the order listData, listLength, listLengeth2, adding one entry to each so
            // the three lists stay the same length.
            lock (listData)
            {
                listData.Add(audio_chunk);
                lock (listLength)
                {
                    lock (listLengeth2)
                    {
                        // size2 / 4 / channels is the sample count per channel (8192 / 4 / 2 =
                        // 1024), so the index stored with the chunk is the running total after
                        // adding it.
                        _faudioindex += size2 / 4 / audio_dec_frame->channels; //for stereo
                        listLength.Add((double)_faudioindex);
                        listLengeth2.Add(audioLastPTS);
                    }
                }
            }
            ffmpeg.swr_free(&vs);
            Marshal.FreeCoTaskMem((IntPtr)pSample);
        }
        // The packet is freed whether or not it held audio.
        if (video_dec_pkt != null)
        {
            ffmpeg.av_free_packet(video_dec_pkt);
            Marshal.FreeCoTaskMem((IntPtr)video_dec_pkt);
            video_dec_pkt = null;
        }
    }

    private void audio_filter(float[] pms)
    {
        // Fills pms from the front of listData. channels counts the floats of listData[0] not yet
        // read, and fully read chunks are removed along with their listLength and listLengeth2
        // entries. With fewer than 3 chunks pms is left untouched. Example: with 2048-float chunks
        // and a pms of 1024, the first call takes floats 0 to 1023 and leaves channels at 1024;
        // the next call takes 1024 to 2047, drops the chunk and sets channels to the next chunk's
        // length.
        if (listData.Count < 3)
        {
            return;
        }
        if (channels == 0)
        {
            channels = listData[0].Length;
        }
        if (channels < pms.Length)
        {
            Array.Copy(listData[0], listData[0].Length - channels, pms, 0, channels);
            if (pms.Length - channels > listData[1].Length)
            {
                Array.Copy(listData[1], 0, pms, channels, listData[1].Length);
                Array.Copy(listData[2], 0, pms, channels + listData[1].Length, pms.Length - channels - listData[1].Length);
                channels = listData[2].Length - (pms.Length - channels - listData[1].Length);
                listData.RemoveAt(0);
                listLength.RemoveAt(0);
                listLengeth2.RemoveAt(0);
            }
            else
            {
                Array.Copy(listData[1], 0, pms, channels, pms.Length - channels);
                channels = listData[1].Length - (pms.Length - channels);
            }
            listData.RemoveAt(0);
            listLength.RemoveAt(0);
            listLengeth2.RemoveAt(0);
        }
        else
        {
            Array.Copy(listData[0], listData[0].Length - channels, pms, 0, pms.Length);
            channels -= pms.Length;
        }
        if (channels == 0)
        {
            listData.RemoveAt(0);
            listLength.RemoveAt(0);
            listLengeth2.RemoveAt(0);
            channels = listData[0].Length;
        }
    }

    unsafe void UpdateVideoToTexture()
    {
        // Nothing happens while the file is still opening.
        if (_playThread != null)
        {
            return;
        }

        #region  Read Video
        if (bEnd == false)
        {
            // Once opening has finished and the state is usable, the OpenPlay and reading threads
            // start. A thread whose field is null is started again, which is how SeekPosition's
            // aborted threads come back.
            if (_decodingThread == null && m_State != State.END && m_State != State.NOT_READY && m_State != State.ERROR)
            {
                _decodingThread = new Thread(() => { this.OpenPlay(); });
                _decodingThread.IsBackground = true;
                _decodingThread.Start();
            }

            if (_playThread0 == null && m_State != State.END && m_State != State.NOT_READY && m_State != State.ERROR)
            {
                _playThread0 = new Thread(() => { this.ThreadOnDecoding(); });
                _playThread0.IsBackground = true;
                _playThread0.Start();
            }
        }
        #endregion

        #region Manage Background Texture Rendering
        // The clock advances only while PLAYING with frames queued, so an empty queue stalls it,
        // and Update reports that as buffering. Example: a 0.016 s frame at speed 2 adds 0.032 s.
        if (m_State == State.PLAYING && m_bReady)
        {
            if (queueData.Count > 0)
            {
                time_start += Time.deltaTime * m_fSpeed;
            }
        }

        // If the last frame shown is more than 0.2 s ahead of the clock, no frame is shown this
        // Update. Instead, queued audio is written into the clip at each chunk's index wrapped by
        // the clip length, creating the AudioSource and clip when needed. Example: 48000 Hz gives
        // 14400000 samples per channel, so index 14500000 is written at 100000.
        if (pts > time_start + 0.2f)
        { 
            lock (listData)
            for (int i = 0; i < listData.Count; i++)
            {
                if (listLengeth2.Count>i && m_audioPlayer == null && (int)(audio_dec_ctx->sample_rate * ((float)listLengeth2[i] + GetDuration_Plugin()/1000f)) > 0)
                {
                    m_audioPlayer = gameObject.AddComponent<AudioSource>();
                    m_audioPlayer.volume = m_fVolume;
                }
                if ((m_audioClip == null && m_audioPlayer != null) || m_bSeekResume)
                {
                    m_audioClip = AudioClip.Create("videoAudio", (int)(audio_dec_ctx->sample_rate * 300), audio_dec_ctx->channels, audio_dec_ctx->sample_rate, false);
                    m_bSeekResume = false;
                    m_audioPlayer.clip = m_audioClip;
                }
                if (m_audioPlayer !=null && listLength.Count > i && listLength[i] >= 0)
                {
                    m_audioClip.SetData(listData[i], (int)(listLength[i] % (audio_dec_ctx->sample_rate*300)));
                }
            }
            // Once the source is playing, the written chunks are dropped so they aren't written
            // again.
            if(m_audioPlayer != null && m_audioPlayer.isPlaying && GetDuration_Plugin()>=0)
            {
                lock (listData)
                {
                    listData.Clear();
                    listLength.Clear();
                    listLengeth2.Clear();
                }
                return;
            }
        }
        else
        { 
            // At most one frame is uploaded per Update.
            if (queueData.Count > 0)
            {
                if (m_audioPlayer != null && m_audioPlayer.isPlaying == false)
                    m_audioPlayer.Play();

                if (m_bPC_FastMode)
                {
                    //Every Frame
                    if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Direct3D11)
                    {
                        // Under Direct3D11 the native pointers are read again before each upload.
                        _textureNativeY = m_TextureYUV.GetNativeTexturePtr();
                        _textureNativeU = m_TextureY.GetNativeTexturePtr();
                        _textureNativeV = m_TextureU.GetNativeTexturePtr();
                    }

                    // The frame's bytes go to the plugin under the play ID. The plugin event that
                    // follows lets the plugin act on the render thread, with a different event
                    // base on Metal.
                    SetTextureFromUnity(m_iPlayID, new IntPtr(0), _textureNativeY, _textureNativeU, _textureNativeV, m_iVideoWidth, m_iVideoHeight, queueData.Dequeue());

                    if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Metal)
                    {
                        GL.IssuePluginEvent(GetRenderEventFunc(), 8000 + m_iPlayID);
                    }
                    else
                    {
                        GL.IssuePluginEvent(GetRenderEventFunc(), 7000 + m_iPlayID);
                    }
                }
                else
                {
                    if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Direct3D11)
                    {
                        _textureNativeBGRA = m_TextureBGRA.GetNativeTexturePtr();
                    }
                    SetTextureFromUnity(m_iPlayID, _textureNativeBGRA, new IntPtr(0), new IntPtr(0), new IntPtr(0), m_iVideoWidth, m_iVideoHeight, queueData.Dequeue());

                    if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Metal)
                    {
                        GL.IssuePluginEvent(GetRenderEventFunc(), 8000 + m_iPlayID);
                    }
                    else
                    {
                        GL.IssuePluginEvent(GetRenderEventFunc(), 7000 + m_iPlayID);
                    }
                }
            }
            // Times are dequeued in step with frames, since DecodeAudio enqueues both together.
            if (queuePTS.Count > 0)
            {
                float audioTime = queuePTS.Dequeue();
                // A frame more than 2 s from the clock makes the clock jump to it and resets the
                // audio index from the last audio time. Example: clock at 10 s with a frame at 13
                // s sets the clock to 13 s; a frame at 11.5 s leaves it alone.
                if (audioTime > time_start + 2)
                {
                    UnityEngine.Debug.Log("seek " + time_start.ToString() + "  " + audioTime.ToString());
                    time_start = audioTime;
                    double l = (audioLastPTS * audio_dec_frame->sample_rate);
                    _faudioindex = (long)l;
                }
                else if (audioTime < time_start - 2)
                {
                    UnityEngine.Debug.Log("seek " + time_start.ToString() + "  " + audioTime.ToString());
                    time_start = audioTime;
                    double l = (audioLastPTS * audio_dec_frame->sample_rate);
                    _faudioindex = (long)l;
                }
                // While pts is 0, as after a new file, negative times become 0. Later, a frame
                // without a positive time is placed 0.05 s behind the clock.
                if (pts == 0)
                {
                    if (audioTime < 0)
                    {
                        pts = 0;
                    }
                    else
                    {
                        pts = audioTime;
                    }
                }
                else
                {
                    if (audioTime <= 0)
                        pts = time_start - 0.05f;
                    else
                        pts = audioTime;
                }
            }
            // The clip loops every 300 s, so the frame time is wrapped the same way. Audio ahead
            // by more than 0.1 s or behind by more than 0.3 s is moved onto it. Example: pts 310 s
            // maps to 10 s, and audio at 10.5 s is moved back to 10 s.
            if (m_audioPlayer != null && GetDuration_Plugin()>=0)
            {
                if (m_audioPlayer.time - (pts % 300) > 0.1f)
                {
                    double l = (audioLastPTS * audio_dec_frame->sample_rate);
                    _faudioindex = (long)l;
                    m_audioPlayer.time = (pts % 300);
                    if (m_audioPlayer.isPlaying == false)
                        m_audioPlayer.Play();
                }
                else if (m_audioPlayer.time - (pts % 300) < -0.3f)
                {
                    double l = (audioLastPTS * audio_dec_frame->sample_rate);
                    _faudioindex = (long)l;
                    m_audioPlayer.time = (pts % 300);
                    if (m_audioPlayer.isPlaying == false)
                        m_audioPlayer.Play();
                }
            }
            #region Set Texture
            yuvFlag = true;
            #region YUV
            // Fast mode needs the YUV shader; it is looked up by name once when unset.
            if (m_shaderYUV == null)
                m_shaderYUV = Shader.Find("Unlit/Unlit_YUV");
            if (mat == null)
                mat = new Material(m_shaderYUV);
            if (m_TargetMaterial != null)
            {
                for (int i = 0; i < m_TargetMaterial.Length; i++)
                {
                    if (m_TargetMaterial[i] != null)
                    {
                        // Sets the main texture even in fast mode, where m_TextureBGRA is null. In
                        // that mode the YUV material set next carries the planes.
                        if (m_TargetMaterial[i].GetComponent<MeshRenderer>() != null && m_TargetMaterial[i].GetComponent<MeshRenderer>().material.mainTexture !=m_TextureBGRA)
                        {
                            m_TargetMaterial[i].GetComponent<MeshRenderer>().material.mainTexture = m_TextureBGRA;
                        }

                        if (m_bPC_FastMode == true && m_TargetMaterial[i].GetComponent<MeshRenderer>() != null)
                        {
                            #region Plane
                            // The renderer material's tiling and offset are copied to the shared
                            // material before it replaces that material.
                            mat.mainTextureScale = m_TargetMaterial[i].GetComponent<MeshRenderer>().material.mainTextureScale;
                            mat.mainTextureOffset = m_TargetMaterial[i].GetComponent<MeshRenderer>().material.mainTextureOffset;
                            m_TargetMaterial[i].GetComponent<MeshRenderer>().material = mat;

                            if (m_TargetMaterial[i].GetComponent<MeshRenderer>().material.GetTexture("_Y") != m_TextureYUV)
                            {
                                m_TargetMaterial[i].GetComponent<MeshRenderer>().material.SetTexture("_Y", m_TextureYUV);
                            }
                            if (m_TargetMaterial[i].GetComponent<MeshRenderer>().material.GetTexture("_U") != m_TextureY)
                            {
                                m_TargetMaterial[i].GetComponent<MeshRenderer>().material.SetTexture("_U", m_TextureY);
                            }
                            if (m_TargetMaterial[i].GetComponent<MeshRenderer>().material.GetTexture("_V") != m_TextureU)
                            {
                                m_TargetMaterial[i].GetComponent<MeshRenderer>().material.SetTexture("_V", m_TextureU);
                            }
                            #endregion
                        }
                        if (m_TargetMaterial[i].GetComponent<RawImage>() != null && m_TargetMaterial[i].GetComponent<RawImage>().texture != m_TextureBGRA)
                        {
                            m_TargetMaterial[i].GetComponent<RawImage>().texture = m_TextureBGRA;
                        }

                        if (m_bPC_FastMode == true && m_TargetMaterial[i].GetComponent<RawImage>() != null)
                        {
                            m_TargetMaterial[i].GetComponent<RawImage>().material = mat;
                            if (m_TargetMaterial[i].GetComponent<RawImage>().material.GetTexture("_Y") != m_TextureYUV)
                            {
                                m_TargetMaterial[i].GetComponent<RawImage>().material.SetTexture("_Y", m_TextureYUV);
                            }
                            if (m_TargetMaterial[i].GetComponent<RawImage>().material.GetTexture("_U") != m_TextureY)
                            {
                                m_TargetMaterial[i].GetComponent<RawImage>().material.SetTexture("_U", m_TextureY);
                            }
                            if (m_TargetMaterial[i].GetComponent<RawImage>().material.GetTexture("_V") != m_TextureU)
                            {
                                m_TargetMaterial[i].GetComponent<RawImage>().material.SetTexture("_V", m_TextureU);
                            }
                        }
                    }
                }
            }
            #endregion
            // Runs once per opened video. It raises the first-frame events, creates audio output
            // if any audio was decoded, and writes the decoded audio into the clip from
            // sampleOffset3 - 1 on.
            if (m_bFirstFrame)
            {
                if (OnVideoFirstFrameReady != null)
                    OnVideoFirstFrameReady();
                m_bFirstFrame = false;

                if (m_eventOnVideoFirstFrameReady != null)
                    m_eventOnVideoFirstFrameReady.Invoke();

                if (listData.Count > 0)
                {
                    if (m_audioPlayer == null)
                    {
                        m_audioPlayer = gameObject.AddComponent<AudioSource>();
                        m_audioPlayer.volume = m_fVolume;
                    }

                    if ((m_audioClip == null && m_audioPlayer != null) || m_bSeekResume)
                    {
                        m_bSeekResume = false;
                        m_audioClip = AudioClip.Create("videoAudio", (int)(audio_dec_ctx->sample_rate * 300), audio_dec_ctx->channels, audio_dec_ctx->sample_rate, false);
                        m_audioPlayer.clip = m_audioClip;
                    }
                }
                // A sampleOffset3 past the end of the list restarts the write from 0.
                if (sampleOffset3 > listData.Count)
                {
                    sampleOffset3 = -1;
                }
                for (int x = Math.Max(0, sampleOffset3 - 1); x < listData.Count; x++)
                {
                    sampleOffset3 = x;
                    if ((m_audioPlayer != null && GetDuration_Plugin() > 0) || GetDuration_Plugin() == 0)
                    {
                        if (listLength.Count > x && listLength[x] >= 0)
                        {
                            m_audioClip.SetData(listData[x], (int)(listLength[x] % (audio_dec_ctx->sample_rate * 300)));
                        }
                    }
                }
            }
            #endregion
        }
        #endregion
    }

    void SetVolume_Plugin(float a)
    {
        if (m_audioPlayer != null)
            m_audioPlayer.volume = a;
    }

    unsafe void SeekPosition(int iSeek)
    {
        // Refused while opening or after the end flag is set.
        if (_playThread != null)
            return;
        if (bEnd)
            return;

        // The worker threads are aborted so they don't read from the format context while it
        // seeks. UpdateVideoToTexture starts them again because their fields are now null.
        if (_decodingThread != null)
        {
            while (_decodingThread.IsAlive)
            {
                _decodingThread.Abort();
            }
            _decodingThread = null;
        }
        if (_playThread0 != null)
        {
            while (_playThread0.IsAlive)
            {
                _playThread0.Abort();
            }
            _playThread0 = null;
        }

        // The next audio frame resets the clock and the sample index from its own time.
        m_bSeek = true;
        s_iBufferCount = 0;

        // Converts milliseconds to microseconds, then to stream time-base units. Example: 5000 ms
        // is 5000000 µs, or 450000 units in a 1/90000 time base. Flag 1 is FFmpeg's backward flag,
        // which seeks to a key frame at or before the target.
        long value = iSeek * 1000L;
        value = ffmpeg.av_rescale_q(value, ffmpeg.av_get_time_base_q(), video_stream->time_base);
        ffmpeg.av_seek_frame(video_fctx, stream_video_index, value, 1);

        UnityEngine.Debug.Log("seek iseek" + time_start.ToString() + "  " + (iSeek/1000).ToString());
        // The clock jumps now, and data from before the seek is dropped below.
        time_start = iSeek / 1000f;

        queueData.Clear();
        queuePTS.Clear();
        listData.Clear();
        listLength.Clear();
        listLengeth2.Clear();

        //Applying memory.
        int length = m_vpktDecode.Count;
        // Packets read before the seek are freed rather than decoded.
        for (var i = 0; i < length; i++)
        {
            if (m_vpktDecode.Count > 0) //last memory
                video_dec_pkt = (AVPacket*)m_vpktDecode.Dequeue();

            if (video_dec_pkt != null)
            {
                ffmpeg.av_free_packet(video_dec_pkt);
                Marshal.FreeCoTaskMem((IntPtr)video_dec_pkt);
                video_dec_pkt = null;
            }
        }

        length = m_vpktAudioDecode.Count;
        for (var i = 0; i < length; i++)
        {
            if (m_vpktAudioDecode.Count > 0) //last memory
                video_dec_pkt = (AVPacket*)m_vpktAudioDecode.Dequeue();

            if (video_dec_pkt != null)
            {
                ffmpeg.av_free_packet(video_dec_pkt);
                Marshal.FreeCoTaskMem((IntPtr)video_dec_pkt);
                video_dec_pkt = null;
            }
        }

        // A new clip is created at the next audio write because m_audioClip is now null.
        Destroy(m_audioClip);
        m_audioClip = null;

        // Flushing drops decoder frames buffered from before the seek.
        ffmpeg.avcodec_flush_buffers(video_dec_ctx);
    }

    private int GetCurrentSeekPosition()
    {
        // Example: a time_start of 12.345 s gives 12345 ms.
        return (int)(time_start * 1000);
    }

    /// <summary>
    /// Movie Play
    /// </summary>
    /// <remarks>
    /// works when State_READY
    /// </remarks>
    void SetPlay(int iSeekPosition)
    {
        // From END the SeekTo call does nothing, because SeekTo accepts only PLAYING, READY and
        // PAUSED; the audio time, bEnd and the state still change.
        if (m_State == State.READY || m_State == State.END || m_State == State.PAUSED)
        {
            SeekTo(iSeekPosition);
            if (m_audioPlayer != null)
                m_audioPlayer.time = iSeekPosition / 1000.0f;
            bEnd = false;
            m_State = State.PLAYING;
        }
    }

    void OnUpdateTexture()
    {
    }

    void Stop_Plugin()
    {
        UnLoadVideo();
        m_State = State.STOPPED;
    }

    void SetUnPause()
    {
        // Only PAUSED becomes PLAYING. The AudioSource stays paused until UpdateVideoToTexture
        // shows the next frame and restarts it.
        if (m_State == State.PAUSED)
            m_State = State.PLAYING;
    }

    void SetPause()
    {
        // Sets PAUSED whatever the state was before.
        if (m_audioPlayer != null)
            m_audioPlayer.Pause();
        m_State = State.PAUSED;
    }

    unsafe int GetVideoWidth_plugin()
    {
        // Falls back to the stored size once the decoder is released.
        if (video_dec_ctx != null)
            return video_dec_ctx->width;
        return m_iVideoWidth;
    }

    unsafe int GetVideoHeight_plugin()
    {
        if (video_dec_ctx != null)
            return video_dec_ctx->height;
        return m_iVideoHeight;
    }

    void SetVideoSyncTexture(int iMediaSurfaceDest)
    {
    }

    void SetMediaSurfaceInit()
    {
    }

    void SetLoop_Plugin(bool a)
    {
    }

    void SetLogEnable_plugin(bool a)
    {
    }

    public void Init_Plugin()
    {
        // Registers formats and codecs and prepares FFmpeg for network input, then obtains the
        // play ID from the native plugin.
        ffmpeg.av_register_all();
        ffmpeg.avcodec_register_all();
        ffmpeg.avformat_network_init();
        m_iPlayID = SetTexture();
    }

    int GetErrorCode()
    {
        return 0;
    }

    int GetErrorCodeExtra()
    {
        return 0;
    }

    unsafe int GetDuration_Plugin()
    {
        // The container duration is in microseconds, so dividing by 1000 gives milliseconds.
        // Example: 120000000 gives 120000.
        if (video_fctx != null)
            return (int)(video_fctx->duration / 1000);
        return 0;
    }

    unsafe int GetBufferStatus()
    {
        // Percent of the duration covered by the clock plus the queued video packets at the
        // average frame rate. Example: a clock at 30 s plus 50 packets at 25 fps (2 s), over a 120
        // s duration, gives 32 / 120 * 100, or 26. Returns -1 before a video stream exists.
        if (video_stream != null)
        {
            return (int)((time_start + m_vpktDecode.Count / av_q2d(video_stream->avg_frame_rate)) / (GetDuration_Plugin() / 1000d) * 100d);
        }
        return -1;
    }

    /// <summary>
    /// sleep condition for Background ( minimize) trick for Andoird and OS..
    /// </summary>
    void SetInterruptEnable_Plugin(bool a, String canceled)
    {
    }

    void setPlayerBuflen(int a)
    {
    }

    int[] GetCSeconds()
    {
        return null;
    }

    void SetSpeed_Plugin(float a)
    {
        // Pitch on the AudioSource changes its playback rate, so audio follows the requested
        // speed.
        if (m_audioPlayer != null)
            m_audioPlayer.pitch = a;
    }

    State GetCurrentState_Plugin()
    {
        return m_State;
    }

    public IEnumerator DownloadStreamingVideo(string url)
    {
        // Downloads the whole file, saves it under Data in persistent storage named by the URL's
        // last path segment, and loads it with a file prefix that SetFileName strips. The URL
        // needs a slash: LastIndexOf gives -1 otherwise and Substring throws.
        url = url.Trim();

        Debug.Log("DownloadStreamingVideo : " + url);

        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            //Save
            if (Directory.Exists(Application.persistentDataPath + "/" + "Data") == false)
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/" + "Data");
            }
            string clipPath = Application.persistentDataPath + "/" + "Data" + url.Substring(url.LastIndexOf("/"));

            File.WriteAllBytes(clipPath, www.bytes);
            Load("file://" + clipPath);
        }
        else
        {
            Debug.Log(www.error);
        }
        www.Dispose();
        www = null;

        Resources.UnloadUnusedAssets();
    }

    public IEnumerator LoadStreamingVideo(string url)
    {
        url = url.Trim();

        // Uses the same cache name as DownloadStreamingVideo, so a file saved by either is loaded
        // here without downloading.
        string totalPath = Application.persistentDataPath + "/" + "Data" + url.Substring(url.LastIndexOf("/"));
        if (File.Exists(totalPath))
        {
            Load("file://" + totalPath);
        }
        else
        {
            WWW www = new WWW(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                //Save
                if (Directory.Exists(Application.persistentDataPath + "/" + "Data") == false)
                {
                    Directory.CreateDirectory(Application.persistentDataPath + "/" + "Data");
                }
                File.WriteAllBytes(totalPath, www.bytes);
                Load("file://" + totalPath);
            }
            else
            {
                Debug.Log(www.error);
            }
            www.Dispose();
            www = null;

            Resources.UnloadUnusedAssets();

            www = null;
        }
    }

    IEnumerator CopyStreamingAssetVideoAndLoad(string path)
    {
        path = path.Trim();

        // Copies a StreamingAssets file into persistent storage once, through WWW, and loads the
        // copy. An existing copy is loaded unchanged, without comparing it with the asset.
        string totalPath = Application.persistentDataPath + "/" + path;

        if (File.Exists(totalPath) == false)
        {
            Debug.Log("CopyStreamingAssetVideoAndLoad : " + path);

            WWW www = new WWW(Application.streamingAssetsPath + "/" + path);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                Debug.Log(totalPath);
                File.WriteAllBytes(totalPath, www.bytes);

                Load("file://" + totalPath);
            }
            else
            {
                Debug.Log(www.error);
            }
            www.Dispose();
            www = null;

            www = null;
        }
        else
        {
            Load("file://" + totalPath);
        }
    }
}
