// Stand-in for the BG Curve library (BansheeGz.BGSpline): the curve math, own code written from the project's
// callers. Each section (point i to point i + 1, and last to first on a closed curve) is a cubic Bezier curve
// from the point through its out handle and the next point's in handle (quadratic when one handle is absent,
// straight when both are), split into points with cumulative lengths. This class splits each section into
// Config.parts equal steps of the curve parameter; subclasses (BGCcMathAdaptive in src) override the split.
// Everything is computed in world space and recalculated when the curve, its transform or an attached
// transform changed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGSpline.Curve
{
    public class CurveEvaluator
    {
        public enum SplineProperty { Position, Tangent }
        [Flags] public enum Fields { Position = 1, Tangent = 2, PositionAndTangent = 3 }

        /// <summary>How the sections are calculated.</summary>
        public class Config
        {
            /// <summary>What is calculated: positions, and tangents when Tangent is set.</summary>
            public Fields fields;
            /// <summary>Points per section minus one, for the plain split.</summary>
            public int parts = 30;
            /// <summary>Tangents from the chords between calculated points instead of the curve's derivative.</summary>
            public bool uniform;
            /// <summary>With FollowUp.Curve every calculated point inside a section is snapped as well.</summary>
            public BGCurve.FollowUp type;
            internal BGCurve curve;

            public Config(Fields fields) { this.fields = fields; }

            /// <summary>Snaps a calculated point onto the collider below it.</summary>
            public void TransformPoint(ref Vector3 point) { if (curve != null) curve.SnapPoint(ref point); }

            internal Config Copy() => (Config)MemberwiseClone();
        }

        /// <summary>One calculated point of a section (fields for the math that fills the section).</summary>
        public class SplinePoint
        {
            public Vector3 point;
            /// <summary>Distance along the section from its start.</summary>
            public float length;
            /// <summary>Unit tangent (zero when tangents are not calculated).</summary>
            public Vector3 normalizedSegment;

            public Vector3 Position => point;
            public float DistanceToSectionStart => length;
            public Vector3 Tangent => normalizedSegment;
        }

        /// <summary>The part of the curve between two neighbour points.</summary>
        public class SplineSection
        {
            public readonly List<SplinePoint> segments = new List<SplinePoint>();
            /// <summary>Start point, out handle, in handle and end point, in world space.</summary>
            public Vector3 c1, c2, c3, c4;
            public BGCurvePoint.PointState fromControlType, toControlType;
            internal BGCurvePoint from, to;

            public float StartDistance { get; internal set; }
            public float Distance => segments.Count > 0 ? segments[segments.Count - 1].length : 0f;
            public float EndDistance => StartDistance + Distance;
            public int PointsCount => segments.Count;
            public int CalcLength => segments.Count;
            public List<SplinePoint> Points => segments;
            public SplinePoint this[int index] => segments[index];

            /// <summary>Takes the points' current geometry; true when it (or the wanted point count) differs
            /// from what the section was calculated for, or when force is set.</summary>
            public bool NeedToSplit(BGCurvePoint from, BGCurvePoint to, int pointsCount, bool force)
            {
                this.from = from; this.to = to;
                var n1 = from.WorldOrigin;
                var n4 = to.WorldOrigin;
                var n2 = from.TangentMode == BGCurvePoint.PointState.Absent ? n1 : from.OutHandleWorld;
                var n3 = to.TangentMode == BGCurvePoint.PointState.Absent ? n4 : to.InHandleWorld;
                bool changed = force || pointsCount != segments.Count || n1 != c1 || n2 != c2 || n3 != c3 || n4 != c4
                    || fromControlType != from.TangentMode || toControlType != to.TangentMode;
                c1 = n1; c2 = n2; c3 = n3; c4 = n4;
                fromControlType = from.TangentMode; toControlType = to.TangentMode;
                return changed;
            }

            /// <summary>Position and/or tangent at a distance from the section's start (world space).</summary>
            public void CalcByDistance(float distance, out Vector3 position, out Vector3 tangent, bool calculatePosition, bool calculateTangent)
            {
                position = tangent = Vector3.zero;
                int n = segments.Count;
                if (n == 0) return;
                if (n == 1) { position = segments[0].point; tangent = segments[0].normalizedSegment; return; }
                int lo = 0, hi = n - 1;
                distance = Mathf.Clamp(distance, 0f, segments[n - 1].length);
                while (hi - lo > 1) { int mid = (lo + hi) / 2; if (segments[mid].length <= distance) lo = mid; else hi = mid; }
                var a = segments[lo];
                var b = segments[hi];
                float span = b.length - a.length;
                float t = span > 0f ? (distance - a.length) / span : 0f;
                if (calculatePosition) position = Vector3.LerpUnclamped(a.point, b.point, t);
                if (!calculateTangent) return;
                var dir = Vector3.LerpUnclamped(a.normalizedSegment, b.normalizedSegment, t);
                tangent = dir.sqrMagnitude > 1e-12f ? dir.normalized : (b.point - a.point).normalized;
            }
        }

        protected readonly BGCurve curve;
        protected Config config, calcedConfig;
        /// <summary>Tangents are calculated.</summary>
        protected bool reparam;
        /// <summary>The sections were added, removed or re-indexed (or a full recalculation was asked for).</summary>
        protected bool indicesChanged;
        protected int sectionsCount;
        /// <summary>Points no longer used, for reuse.</summary>
        protected readonly List<SplinePoint> poolSegments = new List<SplinePoint>();
        readonly List<SplineSection> sections = new List<SplineSection>();
        int calcVersion = -1, calcPoints = -1;
        (Vector3, Quaternion, Vector3) calcTransform;

        public CurveEvaluator(BGCurve curve) : this(curve, new Config(Fields.PositionAndTangent)) { }
        public CurveEvaluator(BGCurve curve, Config config)
        {
            this.curve = curve;
            Init(config);
        }

        /// <summary>Takes a config and recalculates everything with it.</summary>
        public virtual void Init(Config config)
        {
            this.config = config;
            config.curve = curve;
            calcedConfig = config.Copy();
            reparam = (config.fields & Fields.Tangent) != 0;
            Recalculate(true);
        }

        public BGCurve Curve => curve;
        public int PointsCount => curve.PointsCount;
        public List<SplineSection> Sections { get { Refresh(); return sections; } }
        public SplineSection this[int index] => Sections[index];

        /// <summary>Recalculates the sections whose points changed, or all of them with force.</summary>
        public void Recalculate(bool force = false)
        {
            var points = curve.PointList;
            int n = points.Count;
            int count = n < 2 ? 0 : curve.Closed ? n : n - 1;
            indicesChanged = force || count != sectionsCount || n != calcPoints;
            sectionsCount = count;
            calcPoints = n;
            while (sections.Count > count)
            {
                var last = sections[sections.Count - 1];
                poolSegments.AddRange(last.segments);
                sections.RemoveAt(sections.Count - 1);
            }
            while (sections.Count < count) sections.Add(new SplineSection());
            float distance = 0f;
            for (int i = 0; i < count; i++)
            {
                var s = sections[i];
                var from = points[i];
                var to = points[(i + 1) % n];
                if (IsSplit(s, from, to, Math.Max(1, calcedConfig.parts) + 1)) AddSegmentsForSection(s, from, to);
                s.StartDistance = distance;
                distance += s.Distance;
            }
            if (reparam)
                for (int i = curve.Closed ? 0 : 1; i < count && count > 1; i++)
                {
                    var s = sections[i];
                    var prev = sections[(i + count - 1) % count];
                    if (s.segments.Count == 0 || prev.segments.Count == 0 || !CheckSplitSegment(s, prev)) continue;
                    var a = prev.segments[prev.segments.Count - 1];
                    var b = s.segments[0];
                    a.normalizedSegment = b.normalizedSegment = (a.normalizedSegment + b.normalizedSegment).normalized;
                }
            calcVersion = curve.Version;
            calcTransform = TransformState();
            indicesChanged = false;
        }

        /// <summary>Stores the points' geometry in the section; true when the section must be split again.</summary>
        protected virtual bool IsSplit(SplineSection section, BGCurvePoint from, BGCurvePoint to, int pointsCount) =>
            section.NeedToSplit(from, to, pointsCount, indicesChanged);

        /// <summary>True when the tangents where the section meets the previous one are to be averaged
        /// (for splits whose end tangents come from chords).</summary>
        protected virtual bool CheckSplitSegment(SplineSection section, SplineSection prevSection) => false;

        /// <summary>Fills the section's points: Config.parts equal steps of the curve parameter.</summary>
        protected virtual void AddSegmentsForSection(SplineSection section, BGCurvePoint from, BGCurvePoint to)
        {
            var list = section.segments;
            poolSegments.AddRange(list);
            list.Clear();
            int parts = Math.Max(1, calcedConfig.parts);
            bool snap = config.type == BGCurve.FollowUp.Curve;
            for (int j = 0; j <= parts; j++)
            {
                float t = j / (float)parts;
                var p = Bezier(section, t, out var derivative);
                if (snap && j > 0 && j < parts) config.TransformPoint(ref p);
                SplinePoint sp;
                if (poolSegments.Count > 0) { sp = poolSegments[poolSegments.Count - 1]; poolSegments.RemoveAt(poolSegments.Count - 1); }
                else sp = new SplinePoint();
                sp.point = p;
                sp.length = j == 0 ? 0f : list[j - 1].length + Vector3.Distance(list[j - 1].point, p);
                sp.normalizedSegment = Vector3.zero;
                list.Add(sp);
                if (reparam && !calcedConfig.uniform)
                    sp.normalizedSegment = derivative.sqrMagnitude > 1e-12f ? derivative.normalized : (section.c4 - section.c1).normalized;
            }
            if (reparam && calcedConfig.uniform)
                for (int j = 0; j < list.Count; j++)
                    list[j].normalizedSegment = (list[Math.Min(j + 1, list.Count - 1)].point - list[Math.Max(j - 1, 0)].point).normalized;
        }

        static Vector3 Bezier(SplineSection s, float t, out Vector3 derivative)
        {
            bool outHandle = s.fromControlType != BGCurvePoint.PointState.Absent;
            bool inHandle = s.toControlType != BGCurvePoint.PointState.Absent;
            float u = 1f - t;
            if (outHandle && inHandle)
            {
                derivative = 3f * u * u * (s.c2 - s.c1) + 6f * u * t * (s.c3 - s.c2) + 3f * t * t * (s.c4 - s.c3);
                return u * u * u * s.c1 + 3f * u * u * t * s.c2 + 3f * u * t * t * s.c3 + t * t * t * s.c4;
            }
            if (outHandle || inHandle)
            {
                var m = outHandle ? s.c2 : s.c3;
                derivative = 2f * u * (m - s.c1) + 2f * t * (s.c4 - m);
                return u * u * s.c1 + 2f * u * t * m + t * t * s.c4;
            }
            derivative = s.c4 - s.c1;
            return Vector3.LerpUnclamped(s.c1, s.c4, t);
        }

        (Vector3, Quaternion, Vector3) TransformState()
        {
            var t = curve.transform;
            return (t.position, t.rotation, t.lossyScale);
        }

        void Refresh()
        {
            if (curve.Version != calcVersion || curve.PointList.Exists(p => p.AttachedTransform != null)) { Recalculate(); return; }
            var state = TransformState();
            if (state.Item1 != calcTransform.Item1 || state.Item2 != calcTransform.Item2 || state.Item3 != calcTransform.Item3) Recalculate();
        }

        // Queries. Ratios run from 0 to 1 over the whole length; useLocal gives (and takes) vectors in the
        // curve's local space instead of world space.

        /// <summary>Length of the whole curve, or of one section.</summary>
        public float GetLength(int sectionIndex = -1)
        {
            var list = Sections;
            if (list.Count == 0) return 0f;
            return sectionIndex < 0 ? list[list.Count - 1].EndDistance : list[sectionIndex].Distance;
        }

        /// <summary>The property's value at the ratio of the curve's length.</summary>
        public Vector3 GetPositionAtPoint(SplineProperty property, float ratio, bool useLocal = false)
        {
            At(ratio, out var position, out var tangent);
            return property == SplineProperty.Position ? Out(position, useLocal) : OutDirection(tangent, useLocal);
        }

        /// <summary>The tangent at the ratio of the curve's length (the direction the property moves along).</summary>
        public Vector3 GetTangentAtPoint(SplineProperty property, float ratio, bool useLocal = false)
        {
            At(ratio, out _, out var tangent);
            return OutDirection(tangent, useLocal);
        }

        public Vector3 SampleLocation(float ratio, out Vector3 result, bool useLocal = false) => result = GetPositionAtPoint(SplineProperty.Position, ratio, useLocal);
        public Vector3 SampleTangentPoint(float ratio, out Vector3 result, bool useLocal = false) => result = GetTangentAtPoint(SplineProperty.Position, ratio, useLocal);

        /// <summary>The points' Normal values blended across the section; where they are zero, the direction
        /// at right angles to the tangent and the up vector.</summary>
        public Vector3 SampleNormal(float ratio, out Vector3 result, bool useLocal = false)
        {
            var s = SectionAt(ratio, out float fraction);
            var normal = s == null ? Vector3.zero : Vector3.Lerp(s.from.Normal, s.to.Normal, fraction);
            if (normal.sqrMagnitude < 1e-12f)
                normal = Vector3.Cross(curve.transform.InverseTransformDirection(GetTangentAtPoint(SplineProperty.Position, ratio)), SampleUpVector(ratio, out _, true));
            return result = useLocal ? normal.normalized : curve.transform.TransformDirection(normal).normalized;
        }

        /// <summary>The points' Up values blended across the section (up when they are zero).</summary>
        public Vector3 SampleUpVector(float ratio, out Vector3 result, bool useLocal = false)
        {
            var s = SectionAt(ratio, out float fraction);
            var up = s == null ? Vector3.up : Vector3.Lerp(s.from.Up, s.to.Up, fraction);
            if (up.sqrMagnitude < 1e-12f) up = Vector3.up;
            return result = useLocal ? up.normalized : curve.transform.TransformDirection(up).normalized;
        }

        public Vector3 GetPositionAtTime(float ratio, bool useLocal = false) => SampleLocation(ratio, out _, useLocal);
        public Vector3 GetTangentAtTime(float ratio, bool useLocal = false) => SampleTangentPoint(ratio, out _, useLocal);
        public Vector3 GetNormalAtTime(float ratio, bool useLocal = false) => SampleNormal(ratio, out _, useLocal);
        public Vector3 GetUpAtTime(float ratio, bool useLocal = false) => SampleUpVector(ratio, out _, useLocal);

        /// <summary>Index of the curve point nearest (along the curve) to the ratio.</summary>
        public int GetNearestPointIndex(float ratio)
        {
            var list = Sections;
            if (list.Count == 0) return 0;
            int index = SectionIndexAt(ratio * GetLength());
            var s = list[index];
            bool toEnd = ratio * GetLength() - s.StartDistance > s.Distance * 0.5f;
            return toEnd ? (index + 1) % curve.PointsCount : index;
        }

        /// <summary>Index of the section that holds the ratio.</summary>
        public int GetSegmentIndex(float ratio) => SectionIndexAt(ratio * GetLength());

        public Vector3 GetClosestPosition(Vector3 point, bool precise = false, bool useLocal = false) => GetClosestPositionWithTangent(point, out _, out _, precise, useLocal);
        public Vector3 GetClosestPositionWithDistance(Vector3 point, out float distance, bool precise = false, bool useLocal = false) => GetClosestPositionWithTangent(point, out distance, out _, precise, useLocal);

        /// <summary>The curve's position nearest to the point, with its distance along the curve and tangent:
        /// the nearest calculated point, or with precise the nearest spot on the lines between them.</summary>
        public Vector3 GetClosestPositionWithTangent(Vector3 point, out float distance, out Vector3 tangent, bool precise = false, bool useLocal = false)
        {
            if (useLocal) point = curve.transform.TransformPoint(point);
            distance = 0f;
            tangent = Vector3.zero;
            float best = float.MaxValue;
            Vector3 result = curve.PointsCount > 0 ? curve[0].WorldOrigin : curve.transform.position;
            foreach (var s in Sections)
                for (int i = 0; i < s.segments.Count; i++)
                {
                    var a = s.segments[i];
                    var candidate = a.point;
                    float along = a.length;
                    if (precise && i + 1 < s.segments.Count)
                    {
                        var b = s.segments[i + 1];
                        var ab = b.point - a.point;
                        float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(point - a.point, ab) / ab.sqrMagnitude) : 0f;
                        candidate = a.point + ab * t;
                        along = Mathf.Lerp(a.length, b.length, t);
                    }
                    float d = (candidate - point).sqrMagnitude;
                    if (d >= best) continue;
                    best = d;
                    result = candidate;
                    distance = s.StartDistance + along;
                }
            float length = GetLength();
            if (length > 0f) tangent = GetTangentAtPoint(SplineProperty.Position, distance / length, useLocal);
            return Out(result, useLocal);
        }

        internal int SectionIndexAt(float distance)
        {
            var list = Sections;
            int lo = 0, hi = list.Count - 1;
            while (lo < hi) { int mid = (lo + hi + 1) / 2; if (list[mid].StartDistance <= distance) lo = mid; else hi = mid - 1; }
            return Math.Max(lo, 0);
        }

        SplineSection SectionAt(float ratio, out float fraction)
        {
            fraction = 0f;
            var list = Sections;
            if (list.Count == 0) return null;
            float distance = Mathf.Clamp01(ratio) * GetLength();
            var s = list[SectionIndexAt(distance)];
            fraction = s.Distance > 0f ? Mathf.Clamp01((distance - s.StartDistance) / s.Distance) : 0f;
            return s;
        }

        void At(float ratio, out Vector3 position, out Vector3 tangent)
        {
            var list = Sections;
            if (list.Count == 0)
            {
                position = curve.PointsCount > 0 ? curve[0].WorldOrigin : curve.transform.position;
                tangent = Vector3.zero;
                return;
            }
            float distance = Mathf.Clamp01(ratio) * GetLength();
            var s = list[SectionIndexAt(distance)];
            s.CalcByDistance(distance - s.StartDistance, out position, out tangent, true, true);
        }

        Vector3 Out(Vector3 world, bool useLocal) => useLocal ? curve.transform.InverseTransformPoint(world) : world;
        Vector3 OutDirection(Vector3 world, bool useLocal) => useLocal ? curve.transform.InverseTransformDirection(world) : world;
    }
}
