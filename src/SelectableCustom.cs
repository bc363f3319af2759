using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One node in the swipe navigation graph; a null neighbour blocks movement in that direction.
/// </summary>
public class SelectableCustom : MonoBehaviour
{
    [HideInInspector]
    public Button button;

    public SelectableCustom selectOnUp;
    public SelectableCustom selectOnDown;
    public SelectableCustom selectOnLeft;
    public SelectableCustom selectOnRight;

    // Start is called before the first frame update
    void Start()
    {
        // Filled only in Start, so a neighbour's button is not set before its Start has run.
        button = GetComponent<Button>();
    }

}
