using System;
using MissileBehaviours.Triggers;
using UnityEngine;

/// <summary>
/// This custom made script lets gameObject detect when it is close to ground collision.
/// </summary>
public class OnGroundCollision : TriggerBase
{
    // Variables:

    private bool m_isMissileDestroyed;

    // Methods:

    private void LateUpdate()
    {
        if (m_isMissileDestroyed)
        {
            return;
        }
 
        // Fires on every frame the object stays below droneGroundHeight, not just once.
        if (transform.position.y < GameManager.groundLevel)
        {
            OnCollisionEvent(this, EventArgs.Empty);
        }
    }
}
