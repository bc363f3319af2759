using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The right cockpit panel; it registers itself for the performance toggles.
/// </summary>
public class UIRightPanel : MonoBehaviour
{
    void Start()
    {
        PerformenceTest.rightPanel = gameObject;
    }
}
