// Stand-in for the BG Curve library (BansheeGz.BGSpline): the curve component and its points, own code
// written from the project's callers (src/BansheeGz holds the library's other, renamed pieces). A point has a
// position in the curve's local space, optional Bezier handles and named values; snapping projects points
// down onto colliders (the engine stand-in simulates no physics, so nothing is hit there).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGSpline.Curve
{
    public class BGCurve : MonoBehaviour
    {
        /// <summary>The plane a flat curve lies in.</summary>
        public enum CurvePlane { XY, XZ, YZ }
        /// <summary>What snapping moves: the points only, or also every calculated point of the curve.</summary>
        public enum FollowUp { Points, Curve }

        const float SnapDistance = 100f;

        [SerializeField] List<BGCurvePoint> points = new List<BGCurvePoint>();
        [SerializeField] bool closed;
        /// <summary>Snap the points every frame by itself.</summary>
        public bool IsSnap;
        public FollowUp FollowUpMode;
        internal int Version;

        public BGCurvePoint this[int index] => points[index];
        public int PointsCount => points.Count;
        public BGCurvePoint[] Points => points.ToArray();
        /// <summary>A closed curve has a last section from the last point back to the first.</summary>
        public bool Closed { get => closed; set { if (closed != value) { closed = value; Version++; } } }
        internal List<BGCurvePoint> PointList => points;

        public BGCurvePoint AddPoint(BGCurvePoint point)
        {
            point.curve = this;
            points.Add(point);
            Version++;
            return point;
        }

        /// <summary>Snaps every point onto the collider below it; true when a point moved.</summary>
        public bool SnapToBestPoint()
        {
            bool moved = false;
            foreach (var p in points)
            {
                var world = p.WorldOrigin;
                if (SnapPoint(ref world)) { p.WorldOrigin = world; moved = true; }
            }
            return moved;
        }

        internal bool SnapPoint(ref Vector3 world)
        {
            if (!Physics.Raycast(world + Vector3.up * SnapDistance, Vector3.down, out var hit, 2f * SnapDistance) || hit.point == world) return false;
            world = hit.point;
            return true;
        }

        void Awake()
        {
            // A clone (Instantiate) shares its source's point objects: it takes copies of its own.
            for (int i = 0; i < points.Count; i++)
                if (points[i].curve != this) points[i] = points[i].CopyFor(this);
        }

        void LateUpdate() { if (IsSnap) SnapToBestPoint(); }
    }

    /// <summary>
    /// One point of a curve: position in the curve's local space (or, when attached to a transform, at
    /// LocalOffset in that transform's space), in/out Bezier handles relative to the point, and values by name.
    /// </summary>
    [Serializable]
    public class BGCurvePoint
    {
        /// <summary>How the handles work: none (straight in and out), mirrored, or each on its own.</summary>
        public enum PointState { Absent, BezierSymmetrical, BezierIndependent }

        internal BGCurve curve;
        [SerializeField] Vector3 position, inTangent, outTangent, normal, up = Vector3.up, scale = Vector3.one, rotation, localOffset;
        [SerializeField] PointState tangentMode;
        [SerializeField] Transform attachedTransform;
        Dictionary<string, object> values = new Dictionary<string, object>();

        public BGCurvePoint(BGCurve curve, Vector3 position, PointState tangentMode = PointState.Absent, Vector3 inTangent = default, Vector3 outTangent = default)
        {
            this.curve = curve;
            this.position = position;
            this.tangentMode = tangentMode;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        internal BGCurvePoint CopyFor(BGCurve owner)
        {
            var p = (BGCurvePoint)MemberwiseClone();
            p.curve = owner;
            p.values = new Dictionary<string, object>(values);
            return p;
        }

        public BGCurve CurveOwner => curve;

        /// <summary>Position in the curve's local space.</summary>
        public Vector3 PointPosition
        {
            get => attachedTransform != null ? ToCurve(attachedTransform.TransformPoint(localOffset)) : position;
            set
            {
                if (attachedTransform != null) localOffset = attachedTransform.InverseTransformPoint(ToWorld(value));
                else position = value;
                Changed();
            }
        }

        /// <summary>Position in world space.</summary>
        public Vector3 WorldOrigin { get => ToWorld(PointPosition); set => PointPosition = ToCurve(value); }

        /// <summary>Handle towards the previous point, relative to the point, in the curve's local space.</summary>
        public Vector3 InTangent
        {
            get => inTangent;
            set { inTangent = value; if (tangentMode == PointState.BezierSymmetrical) outTangent = -value; Changed(); }
        }

        /// <summary>Handle towards the next point, relative to the point, in the curve's local space.</summary>
        public Vector3 OutTangent
        {
            get => outTangent;
            set { outTangent = value; if (tangentMode == PointState.BezierSymmetrical) inTangent = -value; Changed(); }
        }

        public Vector3 Normal { get => normal; set { normal = value; Changed(); } }
        public Vector3 Up { get => up; set { up = value; Changed(); } }
        public Vector3 Scale { get => scale; set { scale = value; Changed(); } }
        public Vector3 Rotation { get => rotation; set { rotation = value; Changed(); } }
        /// <summary>Offset in the attached transform's space.</summary>
        public Vector3 LocalOffset { get => localOffset; set { localOffset = value; Changed(); } }
        public PointState TangentMode { get => tangentMode; set { tangentMode = value; Changed(); } }

        /// <summary>A transform the point follows; attaching keeps the point where it is.</summary>
        public Transform AttachedTransform
        {
            get => attachedTransform;
            set
            {
                var world = WorldOrigin;
                attachedTransform = value;
                if (value != null) localOffset = value.InverseTransformPoint(world); else position = ToCurve(world);
                Changed();
            }
        }

        internal Vector3 OutHandleWorld => ToWorld(PointPosition + outTangent);
        internal Vector3 InHandleWorld => ToWorld(PointPosition + inTangent);

        Vector3 ToWorld(Vector3 local) => curve != null ? curve.transform.TransformPoint(local) : local;
        Vector3 ToCurve(Vector3 world) => curve != null ? curve.transform.InverseTransformPoint(world) : world;
        void Changed() { if (curve != null) curve.Version++; }

        // Values by name: reading a name not set (or set with another type) gives the type's default.
        public T GetValue<T>(string name) => values.TryGetValue(name, out var v) && v is T t ? t : default;
        public object GetObject(string name, Type type) =>
            values.TryGetValue(name, out var v) && type.IsInstanceOfType(v) ? v : type.IsValueType ? Activator.CreateInstance(type) : null;
        public float GetFloat(string name) => GetValue<float>(name);
        public bool GetBool(string name) => GetValue<bool>(name);
        public int GetInt(string name) => GetValue<int>(name);
        public Vector3 GetVector3(string name) => GetValue<Vector3>(name);
        public Quaternion GetQuaternion(string name) => GetValue<Quaternion>(name);
        public Bounds GetBounds(string name) => GetValue<Bounds>(name);
        public Color GetColor(string name) => GetValue<Color>(name);
        public void SetValue<T>(string name, T value) => values[name] = value;
        public void SetObject(string name, object value, Type type) => values[name] = value;
        public void SetFloat(string name, float value) => SetValue(name, value);
        public void SetBool(string name, bool value) => SetValue(name, value);
        public void SetInt(string name, int value) => SetValue(name, value);
        public void SetVector3(string name, Vector3 value) => SetValue(name, value);
        public void SetQuaternion(string name, Quaternion value) => SetValue(name, value);
        public void SetBounds(string name, Bounds value) => SetValue(name, value);
        public void SetColor(string name, Color value) => SetValue(name, value);
    }
}
