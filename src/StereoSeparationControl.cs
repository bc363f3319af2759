/*
 * Moves the left and right screens apart symmetrically along local x whenever the stereo
 * separation changes. For example, a value of 0.02 places them at +0.02 and -0.02.
 */
using UnityEngine;

public class StereoSeparationControl : MonoBehaviour
{
    public Transform leftScreen;
    public Transform rightScreen;

    // Start is called before the first frame update
    void Start()
    {
        StereoSeparateController.OnSeparationValueChanged += OnStereoChange;
    }

    void OnDestroy()
    {
        StereoSeparateController.OnSeparationValueChanged -= OnStereoChange;
    }

    void OnStereoChange(float value)
    {
        leftScreen.localPosition = new Vector3(value, 0, 0);
        rightScreen.localPosition = new Vector3(-value, 0, 0);
        Debug.Log("Distance changed " + value);
    }

}
