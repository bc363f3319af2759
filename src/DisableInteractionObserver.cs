using UnityEngine;

/// <summary>
/// Turns off interaction on the canvas group for observers.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class DisableInteractionObserver : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("isObserver " + GameManager.isObserver.ToString());
        if (GameManager.isObserver)
        {
            GetComponent<CanvasGroup>().interactable = false;
        }

        // Interactivity is re-applied when OnSeatChanged fires, since the observer flag can
        // change.
        HandRaiseController.OnSeatChanged += OnObserverComunicatorChange;
    }

    private void OnDestroy()
    {
        HandRaiseController.OnSeatChanged -= OnObserverComunicatorChange;
    }

    private void OnObserverComunicatorChange()
    {
        if (GameManager.isObserver)
        {
            GetComponent<CanvasGroup>().interactable = false;
        }
        else
        {
            GetComponent<CanvasGroup>().interactable = true;
        }
    }
}
