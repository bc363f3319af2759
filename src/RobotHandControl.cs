/*
 * Poses a six-joint arm model from radian angles. Awake records the inspector Euler value of one
 * axis per joint as that joint's zero. SetArmAngles or SetArmAnglesFromArray add each angle, in
 * degrees, to that base and store a target rotation. Update then eases every joint 20% of the
 * remaining way toward its target each frame. The shoulder, forearm and wrist 1 turn about y,
 * while the upper arm and wrists 2 and 3 turn about x.
 */
using UnityEngine;

public class RobotHandControl : MonoBehaviour
{
    public Transform Shoulder, UpperArm, ForeArm, Wrist1, Wrist2, Wrist3;

    public Quaternion TargetShoulderRot, TargetUpperArmRot, TargetForeArmRot,
                      Wrist1Rot, Wrist2Rot, Wrist3Rot;

    /// <summary>
    /// Zero offsets captured in Awake; they are public and show in the inspector, but Awake
    /// overwrites any value set there.
    /// </summary>
    public float ShoulderBase, UpperArmBase, ForeArmBase,
                 wrist1Base, wrist2Base, wrist3Base;

    /// <summary>
    /// Inspector rest poses; the Set methods change only the driven axis, so the other two
    /// components stay fixed.
    /// </summary>
    public Vector3 shoulderEuler, upperArmEuler, foreArmEuler, wrist1Euler, wrist2Euler, wrist3Euler;

    void Awake()
    {
        ShoulderBase = shoulderEuler.y;
        UpperArmBase = upperArmEuler.x;
        ForeArmBase = foreArmEuler.y;
        wrist1Base = wrist1Euler.y;
        wrist2Base = wrist2Euler.x;
        wrist3Base = wrist3Euler.x;
    }
    /// <summary>
    /// Same mapping as SetArmAngles, using target[0] to target[5]; the array must hold at least six
    /// values.
    /// </summary>
    public void SetArmAnglesFromArray(float[] target)
    {

        shoulderEuler.y = ShoulderBase + target[0] * Mathf.Rad2Deg;
        TargetShoulderRot = Quaternion.Euler(shoulderEuler);

        upperArmEuler.x= UpperArmBase + target[1] * Mathf.Rad2Deg;
        TargetUpperArmRot = Quaternion.Euler(upperArmEuler);

        foreArmEuler.y = ForeArmBase + target[2] * Mathf.Rad2Deg;
        TargetForeArmRot = Quaternion.Euler(foreArmEuler);

        wrist1Euler.y = wrist1Base + target[3] * Mathf.Rad2Deg;
        Wrist1Rot = Quaternion.Euler(wrist1Euler);

        wrist2Euler.x = wrist2Base + target[4] * Mathf.Rad2Deg;
        Wrist2Rot = Quaternion.Euler(wrist2Euler);

        wrist3Euler.x = wrist3Base + target[5] * Mathf.Rad2Deg;
        Wrist3Rot = Quaternion.Euler(wrist3Euler);
    }

    /// <summary>
    /// theta in radians
    /// </summary>
    public void SetArmAngles(float theta1, float theta2, float theta3, float theta4, float theta5, float theta6)
    {
        #region ROBOT ARM ANGLE DELTA

        // E.g. a shoulder base of 30 and a theta1 of 1.5708 give a y angle of about 120 degrees.
        shoulderEuler.y = ShoulderBase + theta1 * Mathf.Rad2Deg;
        TargetShoulderRot = Quaternion.Euler(shoulderEuler);

        upperArmEuler.x = UpperArmBase + theta2 * Mathf.Rad2Deg;
        TargetUpperArmRot = Quaternion.Euler(upperArmEuler);

        foreArmEuler.y = ForeArmBase + theta3 * Mathf.Rad2Deg;
        TargetForeArmRot = Quaternion.Euler(foreArmEuler);

        wrist1Euler.y = wrist1Base + theta4 * Mathf.Rad2Deg;
        Wrist1Rot = Quaternion.Euler(wrist1Euler);

        wrist2Euler.x = wrist2Base + theta5 * Mathf.Rad2Deg;
        Wrist2Rot = Quaternion.Euler(wrist2Euler);

        wrist3Euler.x = wrist3Base + theta6 * Mathf.Rad2Deg;
        Wrist3Rot = Quaternion.Euler(wrist3Euler);

        #endregion
    }

    void Update()
    {
        // Each frame closes 20% of the remaining gap, so about 89% of a change is reached after
        // ten frames.
        Shoulder.localRotation = Quaternion.Lerp(Shoulder.localRotation, TargetShoulderRot, 0.2f);
        UpperArm.localRotation = Quaternion.Lerp(UpperArm.localRotation, TargetUpperArmRot, 0.2f);
        ForeArm.localRotation = Quaternion.Lerp(ForeArm.localRotation, TargetForeArmRot, 0.2f);
        Wrist1.localRotation = Quaternion.Lerp(Wrist1.localRotation, Wrist1Rot, 0.2f);
        Wrist2.localRotation = Quaternion.Lerp(Wrist2.localRotation, Wrist2Rot, 0.2f);
        Wrist3.localRotation = Quaternion.Lerp(Wrist3.localRotation, Wrist3Rot, 0.2f);
    }
}
