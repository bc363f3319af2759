/*
 * On each left mouse press, casts a ray from the main camera through the cursor, up to 100 units
 * against layerMask, and invokes the IPointerClickHandler on the hit object or its parent, logging
 * the hit's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class StandaloneRaycast : MonoBehaviour
{
    public LayerMask layerMask;
    LineRenderer _lineRenderer;

    [SerializeField] Transform controllerTransform;

    void Start()
    {
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo, 100, layerMask))
            {
                IPointerClickHandler pointerClickHandler = hitInfo.transform.GetComponent<IPointerClickHandler>();
                // Only the immediate parent is tried; handlers higher in the hierarchy are not
                // reached.
                if (pointerClickHandler == null && hitInfo.transform.parent != null)
                {
                    pointerClickHandler =
                        hitInfo.transform.parent.GetComponent<IPointerClickHandler>();
                }

                // The handler receives null event data; with no handler found nothing is invoked,
                // but the name is still logged.
                pointerClickHandler?.OnPointerClick(null);

                Debug.Log($"You selected the {hitInfo.transform.name}"); // ensure you picked right object
            }
        }
    }

    IEnumerator ButtonResize(Transform transform)
    {
        transform.localScale *= 1.2f;
        yield return new WaitForSeconds(0.5f);
        transform.localScale /= 1.2f;
    }
}
