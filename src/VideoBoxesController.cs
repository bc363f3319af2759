/*
 * Mirrors the server's stream list into at most six VideoBox children keyed by stream key, and
 * loads their videos one at a time. Start gets the VideoStreamsHandler, subscribes to
 * StreamsUpdated and applies any existing state. UpdateBox positions each box, queues it when it
 * becomes enabled and stops it when it is disabled. Update takes the next queued box only after
 * the current one leaves the loading state. Pressing T sends the public position array through the
 * handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Variables;
using Sfs2X.Entities.Data;

public class VideoBoxesController : MonoBehaviour
{
    [SerializeField] VideoBox videoBox;

    Network.VideoStreamsHandler client;

    Dictionary<string, VideoBox> boxes = new Dictionary<string, VideoBox>();

    Queue<VideoBox> videoboxQueue = new Queue<VideoBox>();

    VideoBox loadingVideobox;

    public float x = 7;
    public float y = 0;
    public float z = 0;

    // Start is called before the first frame update
    void Start()
    {
        client = (Network.VideoStreamsHandler)Network.RoomVariableRouter.Instance.GetHandler<Network.VideoStreamsHandler>();
        client.StreamsUpdated += OnRoomStateUpdated;
       

        if (client.StreamsObject != null)
        {
            OnRoomStateUpdated();
        }

    }

    private void OnDestroy()
    {
        client.StreamsUpdated -= OnRoomStateUpdated;
       
    }


    public double[] position = new double[3];
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.T))
        {
            client.SendStreams(position);
        }

        if (loadingVideobox != null)
        {
            // isLoading clears on the first frame, on an error or on Stop, so a failing or stopped
            // stream does not block the queue.
            if (!loadingVideobox.isLoading)
            {
                loadingVideobox = null;
            }
        }
        else if(videoboxQueue.Count > 0)
        {
            loadingVideobox = videoboxQueue.Dequeue();

            // A box disabled while waiting in the queue is skipped.
            if (!loadingVideobox.isEnabled)
            {
                loadingVideobox = null;
                // Returning ends this frame's work, so the next queued box waits until the
                // following frame.
                return;
            }

            loadingVideobox.Load();

            Debug.Log("VideoLoading" + loadingVideobox.streamId);
        }
       
    }

    void OnRoomStateUpdated()
    {
        ISFSArray boxStates = client.StreamsObject.GetSFSArray("streams");

        if (boxStates == null)
        {
            return;
        }
        Debug.Log("videoboxes  " + boxStates.ToJson());
        for (int i = 0; i < boxStates.Count; i++)
        {
            ISFSObject state = boxStates.GetSFSObject(i);

            string streamID = state.GetUtfString("key");
            if (boxes.ContainsKey(streamID))
            {
                UpdateBox(boxes[streamID], state);
            }
            else if (boxes.Count < 6)
            {
                // Keys past the sixth box are ignored, and boxes are never destroyed, only hidden.
                AddBox(streamID, state);
            }
        }
    }

    void AddBox(string streamID, ISFSObject state)
    {
        VideoBox box = Instantiate(videoBox, this.transform);
        box.Init(streamID);


        boxes.Add(streamID, box);

        UpdateBox(box, state);
    }

    void UpdateBox(VideoBox box, ISFSObject state)
    {
        bool isEnabled = state.GetBool("enabled");

        box.gameObject.SetActive(isEnabled);

        ISFSArray arr = state.GetSFSArray("position");
        float x = SfsHelpers.GetFloat(arr, 0);
        float y = SfsHelpers.GetFloat(arr, 1);
        float z = SfsHelpers.GetFloat(arr, 2);

        // 1.5 is added to the server y, as for text boxes.
        box.transform.localPosition = SfsHelpers.CreateVectorFloat(x, 1.5f + y, z);


        if (state.GetBool("lookAt"))
        {
            box.transform.LookAt(this.transform);
        }
        else
        {
            ISFSArray arr2 = state.GetSFSArray("rotation");

            float rx = SfsHelpers.GetFloat(arr2, 0);
            float ry = SfsHelpers.GetFloat(arr2, 1);
            float rz = SfsHelpers.GetFloat(arr2, 2);

            box.transform.localEulerAngles = new Vector3(rx, ry, rz);
        }

        float scale = SfsHelpers.GetObjectFloat(state, "scale");
        // Scale is uniform; for example, 0.5 gives (0.5, 0.5, 0.5).
        box.transform.localScale = Vector3.one * scale;

        // Comparing the new flag with the stored one before overwriting it queues a box only on
        // its off-to-on change, so repeated enabled updates do not queue it again.
        if (isEnabled && !box.isEnabled)
        {
            videoboxQueue.Enqueue(box);
        }
        if (!isEnabled && box.isEnabled)
        {
            box.Stop();
        }

        box.isEnabled = isEnabled;
    }
}
