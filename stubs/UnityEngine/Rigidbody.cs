// Stands in for the Unity engine: Rigidbody. An awake, non-kinematic body moves by its velocity at
// each fixed step (with gravity when useGravity is set) and comes to rest on the first solid collider in its way.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        /// <summary>
        /// Angular drag is fixed at 0.05 here, where Unity's angularDrag property defaults to 0.05
        /// but can be set.
        /// </summary>
        private const float AngularDrag = 0.05f;

        private Vector3 _velocity;
        private Vector3 _angularVelocity;
        private Vector3 _addedVelocity;
        private Vector3 _addedAngularVelocity;
        private bool _sleeping;

        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public bool freezeRotation { get; set; }
        /// <summary>In the body's local space.</summary>
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public Vector3 velocity
        {
            get { return _velocity; }
            set
            {
                _velocity = value;
                _sleeping = false;
            }
        }

        internal bool isMoving { get { return !isKinematic && !_sleeping; } }

        #region Forces
        /// <summary>Forces take effect at the next fixed step.</summary>
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            _addedVelocity += Change(force, mode);
            WakeUp();
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }

        /// <summary>The force, and the torque it makes about the centre of mass.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z), ForceMode.Force); }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            // Torque goes through the same scaling as force, so angular velocity changes by torque
            // divided by mass, where Unity divides it by the body's inertia tensor.
            _addedAngularVelocity += Change(torque, mode);
            WakeUp();
        }

        private Vector3 Change(Vector3 amount, ForceMode mode)
        {
            switch (mode) {
                case ForceMode.Force:
                    return amount * (Time.fixedDeltaTime / mass);
                case ForceMode.Acceleration:
                    return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse:
                    return amount / mass;
                default:
                    return amount;
            }
        }
        #endregion

        /// <summary>Stops the body until it is woken by a force, a new velocity or WakeUp.</summary>
        public void Sleep()
        {
            _sleeping = true;
            _velocity = _angularVelocity = _addedVelocity = _addedAngularVelocity = Vector3.zero;
        }

        public void WakeUp() { _sleeping = false; }

        #region Simulation
        internal void Step(float dt)
        {
            if (!isMoving) {
                _addedVelocity = _addedAngularVelocity = Vector3.zero;
                return;
            }
            _velocity += _addedVelocity;
            _angularVelocity += _addedAngularVelocity;
            _addedVelocity = _addedAngularVelocity = Vector3.zero;
            if (useGravity) {
                _velocity += Physics.gravity * dt;
            }
            _angularVelocity = freezeRotation ? Vector3.zero : _angularVelocity * Mathf.Clamp01(1f - AngularDrag * dt);

            Vector3 delta = _velocity * dt;
            if (delta.sqrMagnitude > 0f && !MoveBy(delta)) {
                // A blocked move zeroes both linear and angular velocity, with no bounce, sliding
                // or friction response such as Unity's contact solver gives.
                _velocity = _angularVelocity = Vector3.zero;
            }
            float angle = _angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f) {
                transform.rotation = Quaternion.AngleAxis(angle, _angularVelocity.normalized) * transform.rotation;
            }
        }

        /// <summary>
        /// Moves by delta in short steps; when the body's solid colliders would touch another solid
        /// collider, it stops at the last free place (found by halving) and returns false.
        /// </summary>
        private bool MoveBy(Vector3 delta)
        {
            Transform t = transform;
            List<Collider> live = Physics.LiveColliders();
            List<Collider> own = new List<Collider>();
            foreach (Collider c in live) {
                if (!c.isTrigger && c.attachedRigidbody == this) {
                    own.Add(c);
                }
            }
            if (own.Count == 0 || !detectCollisions) {
                t.position += delta;
                return true;
            }
            List<Collider> others = Physics.Solids(live, c => c.attachedRigidbody == this);
            float smallest = float.MaxValue;
            foreach (Collider c in own) {
                Vector3 e = c.bounds.extents;
                smallest = Math.Min(smallest, Math.Min(e.x, Math.Min(e.y, e.z)));
            }
            int steps = Math.Min(100, Math.Max(1, (int)Math.Ceiling(delta.magnitude / Math.Max(0.01f, smallest))));
            Vector3 step = delta / steps;
            for (int i = 0; i < steps; i++) {
                Vector3 from = t.position;
                t.position = from + step;
                if (!Overlaps(own, others)) {
                    continue;
                }
                float free = 0f, blocked = 1f;
                for (int k = 0; k < 14; k++) {
                    float mid = (free + blocked) * 0.5f;
                    t.position = from + step * mid;
                    if (Overlaps(own, others)) {
                        blocked = mid;
                    } else {
                        free = mid;
                    }
                }
                t.position = from + step * free;
                return false;
            }
            return true;
        }

        private static bool Overlaps(List<Collider> own, List<Collider> others)
        {
            foreach (Collider mine in own) {
                Shape shape = mine.GetShape();
                foreach (Collider other in others) {
                    Shape otherShape = other.GetShape();
                    Vector3 pa, pb;
                    if (shape != null && otherShape != null && Physics.BoundsTouch(shape.Bounds, otherShape.Bounds, 0f)
                        && Physics.Gap(shape, otherShape, out pa, out pb) < 1e-4f) {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
