using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Holds no behaviour of its own.
/// </summary>
public class UIRightPanel : MonoBehaviour
{
}
