/*
 * Shows its Image as a recording indicator; it is hidden at start and then polled once per second
 * from isRecording, so it can lag by up to a second.
 */
using System.Collections;
using RenderHeads.Media.AVProMovieCapture;
using UnityEngine;
using UnityEngine.UI;

public class RecordingStatus : MonoBehaviour
{
    Image img;
    void Start()
    {
        img = GetComponent<Image>();
        img.enabled = false;
        StartCoroutine(updatestats());
    }

    IEnumerator updatestats()
    {
        
        while (true)
        {
            yield return new WaitForSeconds(1);
            img.enabled = RecordingVideoControl.Instance.isRecording;
        }
    }
}
