using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CurvedUI {
/// <summary>
/// Used for panels with CUI_Draggable attached - Script for making UI panels dragable between two canvases.
/// It searches for raycast hits with other CurvedUISetting.cs scripts. When a new canvas is hit, panel is parented 
/// to that other canvas and positioned with CurvedUISettings.LocalSpaceToCurvedUIPoint(), that transforms world
/// position of a normal UI panel into the virtual 2d space of CurvedUI
/// </summary>
public class CUI_DragBetweenCanvases : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	Vector2 positionOffset = Vector2.zero;

	public void OnBeginDrag(PointerEventData data) {
		Debug.Log("OnBeginDrag");
         
        Vector2 p = Vector2.zero;
        GetLocalPointerPosition(out p);
        // Offset between the panel and the pointer at drag start. It keeps the grab point under
        // the pointer instead of snapping the panel's centre to it.
        positionOffset = new Vector2(transform.localPosition.x, transform.localPosition.y) - p;  
    }

	public void OnDrag(PointerEventData data) {

        // The canvas the panel belonged to before this drag step.
        CurvedUISettings cs = GetComponentInParent<CurvedUISettings>();

        // Screen centre is the default ray, used for any input method other than mouse/touch.
        Ray r = Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f));

        if (CurvedUIInputModule.currentMethod == CurvedUIInputModule.CURVED_UI_INPUTMETHOD.MOUSE_OR_TOUCH)
            r = Camera.main.ScreenPointToRay(Input.mousePosition);
        else if (CurvedUIInputModule.currentMethod == CurvedUIInputModule.CURVED_UI_INPUTMETHOD.GAZE)
            r = Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f));

        RaycastHit hit;

        // The panel only moves when the ray hits a collider under a CurvedUISettings; otherwise it
        // stays where it is.
        if (Physics.Raycast(r, out hit)) {

            CurvedUISettings newCanvas = hit.collider.GetComponentInParent<CurvedUISettings>();
            Vector2 uv = Vector2.zero;

            if (newCanvas != null) {

                if (newCanvas != cs) {
							
					// worldPositionStays keeps the world pose through the reparent. The local
					// position is overwritten below anyway.
					transform.SetParent(newCanvas.transform, true);
                    
                    //correct for global scale of the UI - mostly the case when we use negative X/Y scaling on the main canvas
                    CurvedUIHelper.scaleToScaleOf(transform); 

                    //Clear vertex effects as they might not work propely when parent changes
                    CurvedUIVertexEffect[] vefects = GetComponentsInChildren<CurvedUIVertexEffect>();
                    foreach (CurvedUIVertexEffect v in vefects){
                        v.SetVertsDirty(true);
                    }
				}

                // Runs after reparenting, so the point is in the space of the canvas that now owns
                // the panel.
                newCanvas.LocalSpaceToCurvedUIPoint(r, out uv);

                ((RectTransform)transform).localPosition = uv + (Vector2)positionOffset;                   
            }
        }
	}
	   
		public void OnEndDrag(PointerEventData data) {
		Debug.Log("OnEndDrag");
	}


    /// <summary>
    /// For input methods other than mouse/touch and gaze this returns zero, so the drag offset
    /// becomes the panel's own position.
    /// </summary>
    void GetLocalPointerPosition(out Vector2 uv) {
        CurvedUISettings cs = GetComponentInParent<CurvedUISettings>();

        if (CurvedUIInputModule.currentMethod == CurvedUIInputModule.CURVED_UI_INPUTMETHOD.MOUSE_OR_TOUCH)
            cs.LocalSpaceToCurvedUIPoint(Camera.main.ScreenPointToRay(Input.mousePosition), out uv);
        else
            if (CurvedUIInputModule.currentMethod == CurvedUIInputModule.CURVED_UI_INPUTMETHOD.GAZE)
            cs.LocalSpaceToCurvedUIPoint(Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f)), out uv);
        else
            uv = Vector2.zero;
    }
}
}
