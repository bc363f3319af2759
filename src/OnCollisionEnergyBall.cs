/*
 * Reacts to collisions on layers in collisionMask: it raises the trigger event, plays the
 * explosion clip and, when gameplay is enabled, damages the shield named by the collider.
 */
using System;
using MissileBehaviours.Triggers;
using UnityEngine;

public class OnCollisionEnergyBall : TriggerBase
{
    // Variables:

    [SerializeField]
    [Tooltip("Additionally to the physics settings, this trigger can ignore collision on certain layers.")]
    private LayerMask collisionMask;

    public LayerMask CollisionLayers
    {
        get
        {
            return collisionMask;
        }
        set
        {
            collisionMask = value;
        }
    }

    public AudioClip ballExplosionclip;
    private void OnCollisionEnter(Collision collision)
    {
        // OR-ing the layer's bit leaves the mask unchanged only if that bit is already set; for
        // example, layer 8 passes only when bit 256 is in the mask.
        if (CollisionLayers == (CollisionLayers | (1 << collision.gameObject.layer)))
        {
            OnCollisionEvent(this, EventArgs.Empty);
            SoundManager.instance.PlayExplosion(ballExplosionclip, transform.position);
            if(GameManager.enableGamePlay)
            {
                RacingController.instance.SheildDamaged(collision.collider.name, 0.2f);

            }
        }
    }
}
