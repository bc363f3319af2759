using UnityEngine;

public class Weapon : MonoBehaviour, LoadingGate
{
    /// <summary>
    /// A general weapon whose health changes when hit; it is destroyed when its health drops below zero.
    /// </summary>
    [SerializeField]
    public int health = 20;

    /// <summary>
    /// Negative values damage; health exactly 0 keeps the object alive, and only values below zero
    /// destroy it.
    /// </summary>
    virtual public void ChangeHealth(int incHealth)
    {
        health += incHealth;
        Debug.Log("energyBall health" + health.ToString());
        if (health < 0)
            Object.Destroy(this.gameObject);
    }

    void OnDestroy()
    {
        // Destroying the object by any route unregisters it from the manager.
        ClientARObjectManager.instance.RemoveEnegyBall(this);
    }
}
