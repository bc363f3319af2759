using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

namespace CurvedUI {

	/// <summary>
	/// Raycaster for IPointerClickHandler events on curved (non-2D) surfaces. Physics component (rigidbody/collider) required.
	/// </summary>
	public class CurvedUIPhysicsRaycaster : BaseRaycaster {
		private RaycastHit m_RaycastHit;
		RaycastResult raycastResult;

		[SerializeField] protected int sortOrder = 20;

		protected CurvedUIPhysicsRaycaster() {
		}

		/// <summary>
		/// Perform the raycast and capture the result from <see cref="CurvedUIInputModule"/>
		/// </summary>
		/// <param name="eventData">Data being used by the current event</param>
		/// <param name="resultAppendList">List of hit objects to append new results to.</param>
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {

			// Both the module and its active canvas camera are needed: the ray comes from the
			// module, and without a camera no result is reported.
			if (CurvedUIInputModule.Instance == null || CurvedUIInputModule.Instance.ActiveCanvasCamera == null)
				return;

			// Get ray from the input module and cast to physics
			Ray ray = CurvedUIInputModule.Instance.GetRay(null);

			// Return results if ray hits any collider
			if (Physics.Raycast(ray, out m_RaycastHit, float.PositiveInfinity, finalEventMask)) {
				// Return nothing if the ray hits a CurvedUI settings component (it is there just to make the UI work and should not be interactable itself)
				if (m_RaycastHit.collider.GetComponentInParent<CurvedUISettings>())
					return;

				// The result is rebuilt on each hit. The index is the list count before adding, so
				// it marks this hit's position among results from all raycasters.
				raycastResult = new RaycastResult {
					gameObject = m_RaycastHit.collider.gameObject,
					module = this,
					distance = m_RaycastHit.distance,
					index = resultAppendList.Count,
					worldPosition = m_RaycastHit.point,
					worldNormal = m_RaycastHit.normal
				};
				resultAppendList.Add(raycastResult);
			}

		}

		/// <summary>
		/// Returns the event mask of CurvedUIInputModule, constrained by the camera's cullling mask. Used by the raycaster internally, you don't need this.
		/// </summary>
		public int finalEventMask {
			get {
				// The mask is only what is both culled by the camera and in the module's event
				// mask. With no camera it becomes -1, so every layer is hit.
				return (eventCamera != null) ? (int)(eventCamera.cullingMask & CurvedUIInputModule.Instance.eventMask) : -1;
			}
		}

		/// <summary>
		/// Gets the Camera that will be used for the raycasts. You don't need this.
		/// </summary>
		public override Camera eventCamera {
			get {
				return (CurvedUIInputModule.Instance) ? CurvedUIInputModule.Instance.ActiveCanvasCamera : null;
			}
		}

		/// <summary>
		/// The camera's depth. Used for raycast result sorting. You don't need this.
		/// </summary>
		public virtual int depth {
			get {
				// With no camera, 0xFFFFFF is reported as a fixed fallback depth.
				return (eventCamera != null) ? (int)eventCamera.depth : 0xFFFFFF;
			}
		}

		/// <summary>
		/// If sorting is necessary, this is the priority. Higher priority is sorted first. You don't need this.
		/// </summary>
		public override int sortOrderPriority {
			get {
				// This serialized value defaults to 20, and the event system compares it when
				// ordering results across raycasters.
				return sortOrder;
			}
		}
	}
}
