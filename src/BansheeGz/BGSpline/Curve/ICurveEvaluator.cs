/*
 * Declares what a curve sampler must answer: position, tangent, normal and up vectors at a ratio
 * along the curve, the nearest point and segment for a ratio, the closest curve position to any
 * point, and length. Most methods take a useLocal flag that defaults to false, and the
 * closest-position queries also take a precise flag that defaults to false.
 */
namespace BansheeGz.BGSpline.Curve
{

    public interface ICurveEvaluator
    {
        UnityEngine.Vector3 GetPositionAtPoint(CurveEvaluator.SplineProperty property, float ratio, bool useLocal = false);

        UnityEngine.Vector3 GetTangentAtPoint(CurveEvaluator.SplineProperty property, float ratio, bool useLocal = false);

        /// <summary>
        /// Each Sample method both returns a vector and writes one to its out parameter, so callers
        /// can use either form.
        /// </summary>
        UnityEngine.Vector3 SampleLocation(float ratio, out UnityEngine.Vector3 result, bool useLocal = false);

        UnityEngine.Vector3 SampleNormal(float ratio, out UnityEngine.Vector3 result, bool useLocal = false);

        UnityEngine.Vector3 SampleTangentPoint(float ratio, out UnityEngine.Vector3 result, bool useLocal = false);

        UnityEngine.Vector3 SampleUpVector(float ratio, out UnityEngine.Vector3 result, bool useLocal = false);

        UnityEngine.Vector3 GetPositionAtTime(float ratio, bool useLocal = false);

        UnityEngine.Vector3 GetTangentAtTime(float ratio, bool useLocal = false);

        UnityEngine.Vector3 GetNormalAtTime(float ratio, bool useLocal = false);

        UnityEngine.Vector3 GetUpAtTime(float ratio, bool useLocal = false);
        int GetNearestPointIndex(float ratio);

        int GetSegmentIndex(float ratio);

        /// <summary>
        /// The WithDistance and WithTangent variants run the same query but also hand back
        /// distance, and then tangent, through out parameters.
        /// </summary>
        UnityEngine.Vector3 GetClosestPosition(UnityEngine.Vector3 point, bool precise = false, bool useLocal = false);

        UnityEngine.Vector3 GetClosestPositionWithDistance(UnityEngine.Vector3 point, out float distance, bool precise = false, bool useLocal = false);

        UnityEngine.Vector3 GetClosestPositionWithTangent(UnityEngine.Vector3 point, out float distance, out UnityEngine.Vector3 tangent, bool precise = false, bool useLocal = false);

        /// <summary>
        /// The default sectionIndex of -1 is part of the contract; what it selects is left to the
        /// implementation.
        /// </summary>
        float GetLength(int sectionIndex = -1);
    }
}
