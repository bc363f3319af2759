using UnityEngine;

/// <summary>
/// Runs every frame: observers lose the object entirely, while observer-one only stops this check.
/// </summary>
public class DisableForObserver : MonoBehaviour
{
    void Update()
    {
        if (GameStateManager.instace.isObserver)
        {
            gameObject.SetActive(false);
        }

        if (GameStateManager.instace.isObserverOne)
        {
            this.enabled = false;
        }
    }
}
