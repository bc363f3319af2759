using UnityEngine;
using UnityEngine.UI;

public class ARParameterTest : MonoBehaviour
{
    [SerializeField]
    CameraProjection cameraprojection;
    [SerializeField]
    Text verticleText;
    [SerializeField]
    Text horizontalText;
    [SerializeField]
    Text distanceText;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void OnVerticalChanged(float verticle)
    {
        // These write shared GameManager settings, so a slider changes the values for every reader.
        GameManager.VERTICLE = verticle;
        verticleText.text = verticle + "";
    }
    public void OnHorizontalChanged(float horizontal)
    {
        GameManager.HORIZONTAL = horizontal;
        horizontalText.text = horizontal + "";
    }
    public void OnDistanceChanged(float distance)
    {
        // Moves the projection back along local z; for example a distance of 5 puts it at z = -5.
        cameraprojection.transform.localPosition = new Vector3(0, 0, -distance);
        distanceText.text = distance + "";
    }
}
