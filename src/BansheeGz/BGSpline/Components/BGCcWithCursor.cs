namespace BansheeGz.BGSpline.Components {
	
	
	using BansheeGz.BGSpline.Curve;
	using UnityEngine;
	
	
	/// <summary> Base class for curve controllers that works with cursors </summary>
	[UnityEngine.RequireComponent(typeof(BGCcCursor))]
	public abstract class BGCcWithCursor : BGCc {
		
		#region variables and methods

		/// <summary>Good to have a link to cursor, hence this reference </summary>
		private BGCcCursor cursor;
		
		/// <summary> Cursor</summary>
		public BGCcCursor Cursor {
			// Resolved lazily through GetParent and cached, so later reads skip the lookup.
			get {
				if (cursor == null) {
					cursor = GetParent<BGCcCursor>();
				}
				return cursor;
			}
			set {
				// A null cursor is ignored, so this setter can never clear the link.
				if (value == null) {
					return;
				}

				cursor = value;
				SetParent(value);
			}
		}

		/// <summary> Error message or null if OK</summary>
		public override string ValidationError => Cursor == null ? "Cursor is null" : null;

		/// <summary> Interpolate Quaternion data assotiated with the control point </summary>
		/// <param name="dataKey">data key</param>
		/// <param name="pointIndex">control point index, if -1 => cursor point index is used</param>
		/// <returns> interpolated value </returns>
		public Quaternion GetRotation(string dataKey, int pointIndex = -1) {
			int index1, index2;
			var relativeDistance = GetSectionFraction(out index1, out index2, pointIndex);
			var curve = Curve;
			var quaternion1 = curve[index1].GetQuaternion(dataKey);
			var quaternion2 = curve[index2].GetQuaternion(dataKey);

			// An all-zero quaternion is not a rotation. Treating it as identity keeps the blend
			// with the other endpoint meaningful.
			if (quaternion1.x == 0 && quaternion1.y == 0 && quaternion1.z == 0 && quaternion1.w == 0)
				quaternion1 = Quaternion.identity;
			if (quaternion2.x == 0 && quaternion2.y == 0 && quaternion2.z == 0 && quaternion2.w == 0)
				quaternion2 = Quaternion.identity;
			var quaternion = Quaternion.Lerp(quaternion1, quaternion2, relativeDistance);
			// A degenerate blend can give NaN components. Identity is returned instead, so callers
			// always get a usable rotation.
			return
					!float.IsNaN(quaternion.x) &&
					!float.IsNaN(quaternion.y) &&
					!float.IsNaN(quaternion.z) &&
					!float.IsNaN(quaternion.w)
							? quaternion
							: Quaternion.identity;
		}

		/// <summary>Interpolate Vector3 data assotiated with the control point</summary>
		/// <param name="dataKey">data key</param>
		/// <param name="pointIndex">control point index, if -1 => cursor point index is used</param>
		/// <returns> interpolated value </returns>
		public Vector3 GetPosition(string dataKey, int pointIndex = -1) {
			int index1, index2;
			var relativeDistance = GetSectionFraction(out index1, out index2, pointIndex);
			var curve = Curve;
			var pos2 = curve[index2].GetVector3(dataKey);
			var pos1 = curve[index1].GetVector3(dataKey);
			return Vector3.Lerp(pos1, pos2, relativeDistance);
		}

		/// <summary>Position of the cursor inside the section, as a fraction of the section length</summary>
		/// <param name="index1">index of the 1st point</param>
		/// <param name="index2">index of the 2nd point (goes after index1, not necessarily index1 + 1. Example: last point, 2nd index is 0 - if curve is cycled) </param>
		/// <param name="pointIndex"> index of the 1st point, if -1 => cursor point index is used </param>
		/// <returns>fraction of the section passed by the cursor</returns>
		public float GetSectionFraction(out int index1, out int index2, int pointIndex = -1) {
			var evaluator = Cursor.Math.Evaluator;
			var distance = Cursor.Distance;
			GetSectionIndices(out index1, out index2, pointIndex);
			var section = evaluator[index1];
			// Example: a cursor at 15 in a section that starts at 10 and is 20 long gives 0.25.
			// GetRotation and GetPosition use this value as their Lerp factor.
			return (distance - section.StartDistance) / section.Distance;
		}

		/// <summary>Get indices of the 2 points that surround the point with system index pointIndex</summary>
		/// <param name="index1">index of the 1st point</param>
		/// <param name="index2">index of the 2nd point (goes after index1, not necessarily index1 + 1. Example: last point, 2nd index is 0 - if curve is cycled)</param>
		/// <param name="pointIndex"> index of the 1st point, if -1 => cursor point index is used </param>
		protected void GetSectionIndices(out int index1, out int index2, int pointIndex = -1) {
			// A negative pointIndex means the section the cursor is currently in.
			index1 = pointIndex < 0 ? Cursor.CalculateSectionIndex() : pointIndex;
			// The last point pairs with point 0, which covers the closing section of a cycled
			// curve.
			index2 = index1 == Curve.PointsCount - 1 ? 0 : index1 + 1;
		}
		#endregion
	}
}
