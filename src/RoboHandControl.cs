/*
 * Poses a jointed hand from JointValuesChanged events whose key matches dataKey. Each JointData
 * names one Euler axis; the incoming radian value, scaled by angleDirection, is added to that axis
 * of baseAngles to build a target rotation. Update then eases each joint 20% toward its target
 * every frame. A null value array hides handRoot.
 */
using UnityEngine;

[System.Serializable]
public class JointData
{
    public Transform jointTransform;
    public Vector3 baseAngles;
    public Axis axis;
    /// <summary>
    /// Set to -1 to invert the joint's rotation.
    /// </summary>
    public float angleDirection=1;
}

public class RoboHandControl : MonoBehaviour
{
    public string dataKey="rightArm";
    public float[] angles = new float[7];
    public JointData[] jointsData;
    Quaternion[] targets;
    public GameObject handRoot;
    void Awake()
    {
        targets = new Quaternion[jointsData.Length];
        RemoteObjectEvents.JointValuesChanged += OnJointValuesChanged;
    }

    void OnDestroy()
    {
        RemoteObjectEvents.JointValuesChanged -= OnJointValuesChanged;
    }

    public void OnJointValuesChanged(string k, float[] vectors)
    {
        if(k==dataKey)
        {
            if(vectors==null)
            {
                if (handRoot != null) handRoot.SetActive(false);
                return;
            }
            if (handRoot != null) handRoot.SetActive(true);
            // Stops at the shorter of the two arrays, so extra values are ignored and joints
            // without a value keep their last target.
            for (int i = 0; i < jointsData.Length && i<vectors.Length; i++)
            {
                // Works on a copy of the struct, so baseAngles itself never changes; e.g. a base y
                // of 90, a direction of -1 and 0.5 rad give about 61.4 degrees.
                var baser = jointsData[i].baseAngles;
                switch (jointsData[i].axis)
                {
                    case Axis.X:
                        baser.x = jointsData[i].baseAngles.x + jointsData[i].angleDirection * vectors[i] * Mathf.Rad2Deg; break;
                    case Axis.Y: baser.y = jointsData[i].baseAngles.y + jointsData[i].angleDirection * vectors[i] * Mathf.Rad2Deg; break;
                    case Axis.Z: baser.z = jointsData[i].baseAngles.z + jointsData[i].angleDirection * vectors[i] * Mathf.Rad2Deg; break;
                }
                targets[i] = Quaternion.Euler(baser);
            }

        }
    }
    void Update()
    {
        for (int i = 0; i < jointsData.Length; i++)
        {
            jointsData[i].jointTransform.localRotation = Quaternion.Lerp(jointsData[i].jointTransform.localRotation, targets[i], 0.2f);
        }
    }
}
