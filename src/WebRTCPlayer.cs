/*
 * Receives a WebRTC stream through an AntPlayer, shows it on target objects and keeps the
 * connection alive. ConnectToServer creates the player and waits for its websocket. OnTrack sends
 * video frames to MeshRenderer materials and audio to an AudioSource, and InstantiateMeshRenderer
 * rescales the targets to the frame's aspect ratio. isPlaying and timeStamp are shared state:
 * OnNotification clears isPlaying when the stream ends or fails, and Update then closes and
 * reconnects once more than eight seconds pass without playback. Status strings go out through
 * OnEvent, alongside the connect, disconnect and resize callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.WebRTC;
using Unity.WebRTC.AntMedia.SDK;
using UnityEngine;

public class WebRTCPlayer : MonoBehaviour {
    
    /// <summary>
    /// Sends out the status strings restarting, loading, loaded and video error. The empty delegate
    /// lets Invoke run with no subscribers.
    /// </summary>
    public event Action<string> OnEvent = delegate(string s) { };
    
    [SerializeField] private AudioSource receiveAudio;

    public GameObject[] m_TargetMaterial = new GameObject[1];
    
    public float fRatio = 1.0f;
    
    public Action OnScreenSizeChange = delegate { };
    
    public Action OnVideoDissconnect = delegate { };
    public Action OnVideoConnect = delegate { };

    private VideoStreamTrack videoStreamTrack;
    private AudioStreamTrack audioStreamTrack;
    private WebCamTexture webCamTexture;
    private MediaStream mediaStream;

    private int width;

    public int VideoWidth
    {
        get { return width; }
    }
    private int height;

    public int VideoHeight
    {
        get { return height; }
    }
    private AntPlayer antPlayer;
    public bool isPlaying = false;

    public float timeStamp;
    
    public String streamingId;

    private bool started;

    /// <summary>
    /// Holds each target's scale as captured in Start. Every rescale starts from these, so repeated
    /// frames never compound the scaling.
    /// </summary>
    private Vector3[] initialScales;

    private void Start()
    {
        // Starts the WebRTC update loop and marks the player ready, which releases any
        // ConnectToServer coroutine that is already waiting.
        StartCoroutine(WebRTC.Update());
        started = true;

        initialScales = new Vector3[m_TargetMaterial.Length];
        
        for (int i = 0; i < m_TargetMaterial.Length; i++)
        {
            if(m_TargetMaterial[i] == null)
                continue;
            initialScales[i] = m_TargetMaterial[i].transform.localScale;
        }
        VideoReload.OnReloadVideo += ResetWatch;
    }

    private void OnDestroy()
    {
        VideoReload.OnReloadVideo -= ResetWatch;
    }

    private void Update()
    {
        if (antPlayer != null)
        {
            antPlayer.SendBitrateMeasurement();
        }

        if (!isPlaying)
        {
            // Reconnects when playback has been off for more than 8 seconds since timeStamp.
            // Resetting timeStamp first limits this to one attempt every 8 seconds.
            if (Time.time - timeStamp > 8)
            {
                timeStamp = Time.time;
                ResetScreen();
                InitializedStreaming();
            }
        }
    }
    
    private void OnNotification(string data)
    {
        Debug.Log("notification " + data);
        // An ended or missing stream counts as a drop only while playing, so repeated
        // notifications raise just one error.
        if (string.Equals(data, "play_finished") || string.Equals(data, "no_stream_exist"))
        {
            if (isPlaying)
            {
                Debug.Log("Restarting..");
                isPlaying = false;
                timeStamp = Time.time;
                OnEvent.Invoke("video error");
                OnVideoDissconnect();
            }
    
        }
        if (string.Equals(data, "bitrateMeasurement"))
        {
            // A bitrate measurement that arrives before any video frame counts as a failed load
            // and restarts the 8 second wait.
            if (isPlaying==false)
            {
                Debug.Log("Restarting.. texture not loaded");
                
                isPlaying = false;
                timeStamp = Time.time;
                OnEvent.Invoke("video error");
                OnVideoDissconnect();
            }
        }
    }
    public void InitializedStreaming()
    {
        StartCoroutine(ConnectToServer());
    }

    private void ResetScreen()
    {
        if (antPlayer != null)
            antPlayer.Close();
        // Clearing the reference also lets a pending ConnectToServer coroutine see that it was
        // replaced, so it stops.
        antPlayer = null;
        isPlaying = false;
    }
    
    public void ResetWatch()
    {
        OnEvent.Invoke("restarting");
        ResetScreen();
        InitializedStreaming();
    }
    
    private IEnumerator ConnectToServer()
    {
        // Waits for Start, so the update loop and initial scales exist before connecting.
        while (!started)
            yield return null;
        OnEvent.Invoke("loading");
        var hub =
            $"wss://video.example:5443/WebRTCAppEE/websocket";
        
        var player =
            new AntPlayer(streamingId, this, hub, null);
        antPlayer = player;
        player.handleNotification(OnNotification);

        mediaStream = new MediaStream();

        Debug.Log("Waiting for websocket connection...");
        // Ends the wait early if a reset or a newer connection replaced this player, so a stale
        // attempt never calls Play.
        yield return new WaitUntil(() => antPlayer != player || player.WebSocketIsConnected());
        if (antPlayer != player)
            yield break;

        player.Play();
        player.Receive(OnTrack);
        
    }
    
    public void InstantiateMeshRenderer()
    {
        if (m_TargetMaterial != null)
        {
            var vw = width;
            var vh = height;


            // Halves the width when GameManager.airConditioner is set, e.g. 3840x1080 gives a ratio
            // of 1080/1920 = 0.5625.
            if (GameManager.airConditioner)
            {
                vw = vw / 2;
            }

            // Stores height over width; for example, a 640x480 frame gives 0.75.
            fRatio = (float)vh / (float)vw;


            for (var i = 0; i < m_TargetMaterial.Length; i++)
            {
                if(m_TargetMaterial[i] == null)
                    continue;

                // Above 0.57 the initial height is kept and the width is derived from it: at 0.75
                // the width is y/0.75. Wider video keeps the initial width and sets the height to
                // x times the ratio.
                if (fRatio > 0.57f)
                {
                    m_TargetMaterial[i].transform.localScale = new Vector3(initialScales[i].y/fRatio,initialScales[i].y,initialScales[i].z);
                }
                else
                {
                    m_TargetMaterial[i].transform.localScale = new Vector3(initialScales[i].x, initialScales[i].x*fRatio ,initialScales[i].z);
                    
                }
                
            }
            OnScreenSizeChange();
        }

    }
    private void OnTrack(RTCTrackEvent trackEvent)
    {
        VideoStreamTrack videoTrack = trackEvent.Track as VideoStreamTrack;
        if (videoTrack != null)
        {
            // Runs for each received texture: it marks playback as live, records the size,
            // rescales the targets and assigns the texture only where it differs.
            videoTrack.OnVideoReceived += (texture) =>
            {
                Debug.Log(" texture loaded " + texture.width.ToString() + " " + texture.height.ToString());
                OnEvent.Invoke("loaded");
                isPlaying = true;
                width= texture.width;
                height= texture.height;
                InstantiateMeshRenderer();
                
                OnVideoConnect();
                for (var i = 0; i < m_TargetMaterial.Length; i++)
                {
                    if(m_TargetMaterial[i]==null)
                        continue;
                    if (m_TargetMaterial[i].GetComponent<MeshRenderer>() != null)
                    {
                        if (m_TargetMaterial[i].GetComponent<MeshRenderer>().material.mainTexture != texture)
                        {
                            m_TargetMaterial[i].GetComponent<MeshRenderer>().material.mainTexture = texture;
                        }
                    }
                }
            };
        }


        AudioStreamTrack audioTrack = trackEvent.Track as AudioStreamTrack;
        if (audioTrack != null)
        {
            Debug.Log(" audio loaded");
            
            // Plays incoming audio on the serialized receiveAudio source, looped.
            receiveAudio.SetTrack(audioTrack);
            receiveAudio.loop = true;
            receiveAudio.Play();
        }
    }

    public void SetVolume(float volum)
    {
        receiveAudio.volume = volum;
    }
}
