/*
 * Raises the static OnButtonClicked event on click for non-observers; for observers the button
 * gets no listener.
 */
using System;

using UnityEngine.UI;

public class UserPanelButton : UnityEngine.MonoBehaviour
{
    public static event System.Action OnButtonClicked = () => {};

    private void Start()
    {
        if (!GameManager.isObserver)
        {
            GetComponent<Button>().onClick.AddListener(delegate { OnButtonClicked(); });
        }
    }
}
