// Stand-in for the BG Curve library (BansheeGz.BGSpline): the curve components, own code written from the
// project's callers. BGCc is the base of the components that sit beside a BGCurve; BGCcMath gives the curve's
// math; BGCcCursor keeps a distance along the curve.
using BansheeGz.BGSpline.Curve;
using UnityEngine;

namespace BansheeGz.BGSpline.Components
{
    /// <summary>Base of the curve components: the curve on the same object and an optional parent component.</summary>
    public abstract class BGCc : MonoBehaviour
    {
        BGCurve curve;
        BGCc parent;

        public BGCurve Curve => curve != null ? curve : curve = GetComponent<BGCurve>();
        /// <summary>What keeps the component from working, or null.</summary>
        public virtual string ValidationError => null;

        /// <summary>The parent set with SetParent, else the component of that type on the same object.</summary>
        public T GetParent<T>() where T : BGCc => parent is T p && p != null ? p : GetComponent<T>();
        public void SetParent(BGCc parent) { this.parent = parent; }
        protected void SetValue<T>(ref T field, T value) { field = value; }
    }

    /// <summary>The curve's math: positions and tangents by distance.</summary>
    public class BGCcMath : BGCc
    {
        CurveEvaluator evaluator;

        public CurveEvaluator Evaluator
        {
            get
            {
                if (evaluator == null || evaluator.Curve != Curve)
                    evaluator = new CurveEvaluator(Curve, new CurveEvaluator.Config(CurveEvaluator.Fields.PositionAndTangent) { type = Curve.FollowUpMode });
                return evaluator;
            }
        }

        /// <summary>The property's value at the ratio (0..1) of the curve's length.</summary>
        public Vector3 CalcByDistanceRatio(CurveEvaluator.SplineProperty property, float ratio, bool useLocal = false) =>
            Evaluator.GetPositionAtPoint(property, ratio, useLocal);

        /// <summary>Brings the math back in line with the curve: recalculates what changed, or everything with force.</summary>
        public void MoveBackRelative(bool force) => Evaluator.Recalculate(force);
    }

    /// <summary>A position along the curve, as a distance from its start.</summary>
    public class BGCcCursor : BGCc
    {
        [SerializeField] float distance;
        BGCcMath math;

        public BGCcMath Math
        {
            get => math != null ? math : math = GetParent<BGCcMath>();
            set { if (value == null) return; math = value; SetParent(value); }
        }

        /// <summary>Distance from the curve's start: kept within the length (wrapped round on a closed curve).</summary>
        public float Distance
        {
            get => Fit(distance);
            set => distance = Fit(value);
        }

        /// <summary>Index of the section the cursor is in.</summary>
        public int CalculateSectionIndex() => Math.Evaluator.SectionIndexAt(Distance);

        float Fit(float value)
        {
            float length = Math.Evaluator.GetLength();
            return Curve.Closed && length > 0f ? Mathf.Repeat(value, length) : Mathf.Clamp(value, 0f, length);
        }
    }

    /// <summary>Splits the curve into a polyline (the splitting itself is PolylineSplitter in src).</summary>
    public class BGCcSplitterPolyline : BGCc
    {
        public enum SplitMode { PartsTotal, PartsPerSection, UseMathData }
    }
}
