/*
 * On every enable, spawns the controller_observer resource as a child unless a live instance is
 * already held.
 */
using UnityEngine;

public class AttachObserverController : MonoBehaviour
{
    private GameObject observerController;

    private void OnEnable()
    {
        if (observerController == null)
        {
            observerController = Instantiate((GameObject)Resources.Load("controller_observer"), transform);
        }
    }
}
