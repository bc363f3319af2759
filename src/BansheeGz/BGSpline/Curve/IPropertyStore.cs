/*
 * Declares the property store behind a curve point: a read-only owning BGCurve, readable and
 * writable Vector3 attributes, a tangent mode and an attached Transform. It also gives name-keyed
 * getters and setters for float, bool, int, Vector3, Quaternion, Bounds, Color, plain objects and
 * generic values. Typed pairs and the generic pair both take the value's name as a string.
 */
namespace BansheeGz.BGSpline.Curve
{

    public interface IPropertyStore
    {
        /// <summary>
        /// CurveOwner has only a getter, so this interface offers no way to move a store to another
        /// curve.
        /// </summary>
        BGCurve CurveOwner
        {
            get;
        }
        UnityEngine.Vector3 PointPosition
        {
            get;
            set;
        }
        UnityEngine.Vector3 InTangent
        {
            get;
            set;
        }
        UnityEngine.Vector3 OutTangent
        {
            get;
            set;
        }
        UnityEngine.Vector3 Normal
        {
            get;
            set;
        }
        UnityEngine.Vector3 Up
        {
            get;
            set;
        }
        UnityEngine.Vector3 Scale
        {
            get;
            set;
        }
        UnityEngine.Vector3 Rotation
        {
            get;
            set;
        }
        UnityEngine.Vector3 LocalOffset
        {
            get;
            set;
        }
        UnityEngine.Vector3 WorldOrigin
        {
            get;
            set;
        }
        BGCurvePoint.PointState TangentMode
        {
            get;
            set;
        }
        /// <summary>
        /// AttachedTransform is settable, so a store can point at a scene Transform as well as hold
        /// plain vectors.
        /// </summary>
        UnityEngine.Transform AttachedTransform
        {
            get;
            set;
        }

        /// <summary>
        /// GetValue and SetValue are generic; GetObject and SetObject take an explicit System.Type
        /// for callers that only know the type at run time.
        /// </summary>
        T GetValue<T>(string name);

        object GetObject(string name, System.Type type);

        float GetFloat(string name);

        bool GetBool(string name);

        int GetInt(string name);

        UnityEngine.Vector3 GetVector3(string name);

        UnityEngine.Quaternion GetQuaternion(string name);

        UnityEngine.Bounds GetBounds(string name);

        UnityEngine.Color GetColor(string name);

        void SetValue<T>(string name, T value);

        void SetObject(string name, object value, System.Type type);

        void SetFloat(string name, float value);

        void SetBool(string name, bool value);

        void SetInt(string name, int value);

        void SetVector3(string name, UnityEngine.Vector3 value);

        void SetQuaternion(string name, UnityEngine.Quaternion value);

        void SetBounds(string name, UnityEngine.Bounds value);

        void SetColor(string name, UnityEngine.Color value);
    }
}
