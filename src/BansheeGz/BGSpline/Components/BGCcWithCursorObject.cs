namespace BansheeGz.BGSpline.Components {
	
	
	using UnityEngine;
	
	
	/// <summary> base class for curve controllers designed to manipulate specific objects. Works with BGCcCursor .</summary>
	public abstract class BGCcWithCursorObject : BGCcWithCursor {
		private const string ERROR_TEXT = "Object To Manipulate is not set.";

		#region fields
		
		[SerializeField]
		[Tooltip("Object to manipulate.\r\n")]
		private Transform objectToManipulate;
		
		#endregion
		
		#region properties

		/// <summary> Error message or null if OK</summary>
		public override string ValidationError => objectToManipulate == null ? ERROR_TEXT : null;

		/// <summary> Object to manipulate</summary>
		public Transform ObjectToManipulate {
			get { return objectToManipulate; }
			set { SetValue(ref objectToManipulate, value); }
		}

		#endregion
	}
}
