/*
 * Keeps the most recently awakened manager as the static instance and opens confirmation popups
 * under it, choosing the 2D or 3D prefab by GameManager.isTouch2DMode.
 */
using System;
using UnityEngine;

public class PopupWindowManager : MonoBehaviour
{
    [SerializeField] private PopupWindow popup2d;
    
    [SerializeField] private PopupWindow popup3d;

    public static PopupWindowManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void OpenINAppConfirmationPopup(string message, Action acceptCallback, Action cancelCallback)
    {
        var popup = GameManager.isTouch2DMode
            ? Instantiate(popup2d, transform)
            : Instantiate(popup3d, transform);
        popup.SetupConfirmationPopup(message, acceptCallback, cancelCallback);
    }
}
