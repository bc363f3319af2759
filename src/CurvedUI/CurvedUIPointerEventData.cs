using UnityEngine;
using UnityEngine.EventSystems;

namespace CurvedUI {

	public class CurvedUIPointerEventData : PointerEventData {
		/// <summary>
		/// Source of the controller input.
		/// </summary>
		public enum CurvedUIControllerSource {
			/// <summary>
			/// NONE uses -1 so that it stays apart from the controller values, which start at 0.
			/// </summary>
			NONE = -1,
			VIVE = 0
		}

		// Selected GameObject
		public GameObject selectedObject;

		// 2D position of the calculated pointer position (in pixels);
		public Vector2 pointerPosition2D = Vector2.zero;

		/// <summary>
		/// Only the event system is passed on; selectedObject stays null and pointerPosition2D
		/// stays zero until they are set.
		/// </summary>
		public CurvedUIPointerEventData(EventSystem eventSystem) : base(eventSystem) {
		}
	}
}
