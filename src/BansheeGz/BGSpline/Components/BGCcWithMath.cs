namespace BansheeGz.BGSpline.Components {
	
	
	using BansheeGz.BGSpline.Curve;
	using UnityEngine;
	
	
	/// <summary> Base class for all BGCcMath driven controllers</summary>
	[RequireComponent(typeof(BGCcMath))]
	public abstract class BGCcWithMath: BGCc{

		#region data

		/// <summary>Good to have a link to math, hence this ref </summary>
		private BGCcMath math;
		

		/// <summary> Math component, observed by this component </summary>
		public BGCcMath Math{
			get{
				// Looked up once on the same GameObject and cached. RequireComponent keeps a
				// BGCcMath there.
				if (math==null) {
					math = GetComponent<BGCcMath>();
				}
				return math;
			}
			set{
				// Null is ignored, so the cached link cannot be cleared through this setter.
				if (value==null) {
					return;
				}
				
				math = value;
				SetParent(value);
			}
		}
		
		/// <summary> Error message or null if OK</summary>
		public override string ValidationError => Math==null ? "Math is null" : null;

		#endregion		
	}
}
