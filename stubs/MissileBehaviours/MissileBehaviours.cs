// Stand-in for the Missile Behaviours package: own code written from the project's callers. Triggers raise
// an event when their condition holds (the condition is the subclass's); the controller flies a missile
// forward, speeding up by its thrust to its top speed and, with a target, turning towards it at a limited
// rate. The engine stand-in simulates no physics, so the controller moves the transform itself and mirrors
// the velocity on the Rigidbody.
using System;
using UnityEngine;

namespace MissileBehaviours.Triggers
{
    /// <summary>Base of the triggers: subclasses call OnCollisionEvent when their condition holds.</summary>
    public abstract class TriggerBase : MonoBehaviour
    {
        /// <summary>Raised each time the trigger fires.</summary>
        public event EventHandler Triggered;

        protected void OnCollisionEvent(object sender, EventArgs e) => Triggered?.Invoke(sender, e);
    }
}

namespace MissileBehaviours.Controller
{
    public class MissileController : MonoBehaviour
    {
        [SerializeField] float speed = 50f;
        [SerializeField] float thrust = 100f;
        [SerializeField] float turnRate = 90f;
        [SerializeField] Transform target;
        float currentSpeed;

        /// <summary>Top speed, in units per second.</summary>
        public float Speed { get => speed; set => speed = value; }
        /// <summary>Acceleration force; divided by the Rigidbody's mass (1 without one).</summary>
        public float Thrust { get => thrust; set => thrust = value; }
        /// <summary>What the missile homes in on; null flies straight.</summary>
        public Transform Target { get => target; set => target = value; }

        void Update()
        {
            float dt = Time.deltaTime;
            if (dt <= 0f) return;
            if (target != null)
            {
                var to = target.position - transform.position;
                if (to.sqrMagnitude > 0f)
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(to), turnRate * dt);
            }
            var body = GetComponent<Rigidbody>();
            float mass = body != null && body.mass > 0f ? body.mass : 1f;
            currentSpeed = Mathf.Min(speed, currentSpeed + thrust / mass * dt);
            var velocity = transform.forward * currentSpeed;
            transform.position += velocity * dt;
            if (body != null) body.velocity = velocity;
        }
    }
}

namespace MissileBehaviours.Misc
{
    /// <summary>Destroys its object the given time after it starts.</summary>
    public class DestroyAfterTime : MonoBehaviour
    {
        /// <summary>Seconds to live.</summary>
        public float time = 5f;

        void Start() => Destroy(gameObject, time);
    }
}
