/*
 * Each time this object is enabled, it waits one frame and then, if a gamepad is in use, makes
 * this object the EventSystem's selected object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

using UnityEngine;
using UnityEngine.SceneManagement;

public class SelectedButtonWhenEnable : MonoBehaviour
{

    private void OnEnable()
    {
        StartCoroutine(SelectMethod());
    }

    IEnumerator SelectMethod()
    {
        yield return null;
        // With no gamepad in use, the current selection is left unchanged.
        if (GameStateManager.GamepadUsed)
        {
            // Clear selection first
            EventSystem.current.SetSelectedGameObject(null);

            // Set this GameObject as the selected one
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

    }
}
