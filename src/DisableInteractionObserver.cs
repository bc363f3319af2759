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

        // Interactivity is re-applied when ToawMapEngageChange fires, since the observer flag can
        // change.
        HandRaiseController.ToawMapEngageChange += OnObserverComunicatorChange;
    }

    private void OnDestroy()
    {
        HandRaiseController.ToawMapEngageChange -= OnObserverComunicatorChange;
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
