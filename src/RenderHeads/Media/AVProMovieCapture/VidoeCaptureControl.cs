/*
 * Wires a start button and a stop button to a movie capture component and shows only the button
 * that applies. At Start only the start button is visible, and each action swaps the visible
 * button.
 */
using RenderHeads.Media.AVProMovieCapture;
using UnityEngine;
using UnityEngine.UI;

namespace RenderHeads.Media.AVProMovieCapture{
public class VidoeCaptureControl : MonoBehaviour
{
    [SerializeField]
    CaptureBase _movieCapture;

    [SerializeField]
    Button startCaptureButton;

    [SerializeField]
    Button stopCaptureButton;

    void Start(){
        startCaptureButton.onClick.AddListener(StartCapture);
        stopCaptureButton.onClick.AddListener(StopCapture);

        stopCaptureButton.gameObject.SetActive(false);
    }

    void StartCapture(){
        // The buttons swap even when no capture component is assigned.
        if(_movieCapture != null){
            _movieCapture.StartCapture();
        }
        startCaptureButton.gameObject.SetActive(false);
        stopCaptureButton.gameObject.SetActive(true);
    }

    void StopCapture(){
        if(_movieCapture != null){
            _movieCapture.StopCapture(false, false, false);
        }
        startCaptureButton.gameObject.SetActive(true);
        stopCaptureButton.gameObject.SetActive(false);
    }


    /// <summary>
    /// Passes the event id from CaptureBase.GetCaptureEventId to CaptureReporter.IssueEvent.
    /// </summary>
    public static void ReportCaptureState(){
        CaptureReporter.IssueEvent(CaptureBase.GetCaptureEventId());
    }

}



}
