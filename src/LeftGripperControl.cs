/*
 * Drives six gripper joints toward angles given in radians, each added to the z Euler offset set
 * in the inspector. SetGripperAngles only computes target rotations; Update eases each joint a
 * fifth of the remaining way toward its target every frame.
 */
using UnityEngine;

public class LeftGripperControl : MonoBehaviour
{
    public Transform[] joints = new Transform[6];
    Quaternion[] targetRotations = new Quaternion[6];
    float[] baseZEuler=new float[6];

    public Vector3[] eulers = new Vector3[6];
    void Awake()
    {
        for(int i=0; i<6; i++)
        {
            baseZEuler[i] = eulers[i].z;
        }
    }
    public void SetGripperAngles(float[] rot)
    {
        // Arrays of any other length are ignored, and the previous targets stay in place.
        if (rot.Length != 6) return;
        for (int i = 0; i < rot.Length; i++)
        {
            eulers[i].z = baseZEuler[i] + rot[i] * Mathf.Rad2Deg;
            targetRotations[i] = Quaternion.Euler(eulers[i]);
        }
    }
    void Update()
    {
        for (int i = 0; i < joints.Length; i++)
        {
            joints[i].localRotation = Quaternion.Lerp(joints[i].localRotation, targetRotations[i], 0.2f);
        }
    }
}
