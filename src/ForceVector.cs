/*
 * Draws a named force as an arrow with a label showing its magnitude to one decimal place.
 * ForceVectorChanged delivers vectors, and only those whose name matches vectorName are shown.
 * Update hides the arrow, the canvas and the text once no matching vector has arrived for more
 * than one second.
 */
using UnityEngine;
using TMPro;

public class ForceVector : MonoBehaviour
{
    public string vectorName;
    public Transform arrow;
    float lastVecChangeTime;

    Vector3 arrowBaseScale = Vector3.one;
    public GameObject uiCanvasObject;
    public TMP_Text text;
    void Start()
    {
        RemoteObjectEvents.ForceVectorChanged += OnVectorReceived;
        // Keeps the authored x and y scale; only z is later stretched by the force magnitude.
        arrowBaseScale = arrow.localScale;
    }

    void OnDestroy()
    {
        RemoteObjectEvents.ForceVectorChanged -= OnVectorReceived;
    }

    void Update()
    {
        if(Time.time-lastVecChangeTime>1)
        {
            arrow.gameObject.SetActive(false);
            if(uiCanvasObject!=null)
            {
                uiCanvasObject.SetActive(false);
            }

            text.text = "";
        }
    }
    public void OnVectorReceived(string v, float[] vect)
    {
        if (v == vectorName)
        {
            arrow.gameObject.SetActive(true);
            if (uiCanvasObject != null)
            {
                uiCanvasObject.SetActive(true);
            }
            Vector3 vector = new Vector3(vect[0], vect[1], vect[2]);
            // Points the arrow's forward axis along the force.
            arrow.rotation = Quaternion.LookRotation(vector);
            // Arrow length is the magnitude times the configured scale, e.g. a (3,4,0) vector with
            // a scale of 0.1 gives z = 0.5.
            arrowBaseScale.z = vector.magnitude * ConfigLoader.forcevectorscale;
            arrow.localScale = arrowBaseScale;
            lastVecChangeTime = Time.time;

            text.text = string.Format("{0:0.0}", vector.magnitude);
        }
    }


}
