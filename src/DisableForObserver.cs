/*
 * Each frame, deactivates the object for observers, or stops only this component for a single
 * observer.
 */
using UnityEngine;

public class DisableForObserver : MonoBehaviour
{
    void Update()
    {
        if (GameManager.isObserver)
        {
            gameObject.SetActive(false);
        }

        if (GameManager.isSingleObserver)
        {
            this.enabled = false;
        }
    }
}
