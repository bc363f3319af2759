/*
 * Holds inspector-assigned race and tour panels and a private showingRace flag.
 */
using UnityEngine;

public class PublicObserverController : MonoBehaviour
{
    public GameObject ControllerPanelRace;
    public GameObject ControllerPanelTour;

    private bool showingRace;
}
