// Stands in for the Unity engine: Transform (hierarchy, local and world pose).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each transform's parent, children and local pose, and derives world position, rotation
    /// and scale by walking up the parents; setting parent keeps the world pose. In this stub
    /// lossyScale multiplies the scales axis by axis and ignores rotation. Unity derives it from
    /// the world matrix, so a child turned 90° about y under a parent scaled (2, 1, 1) gets (1, 1,
    /// 2) there but (2, 1, 1) here.
    /// </summary>
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal Transform() { }

        #region Hierarchy
        /// <summary>Setting it keeps the world pose.</summary>
        public Transform parent { get { return _parent; } set { SetParent(value, true); } }

        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return _children.Count; } }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == _parent) {
                return;
            }
            for (Transform t = newParent; t != null; t = t._parent) {
                if (t == this) {
                    Debug.LogError("Can't parent a transform under itself");
                    return;
                }
            }
            Vector3 position = this.position, scale = lossyScale;
            Quaternion rotation = this.rotation;
            if (_parent != null) {
                _parent._children.Remove(this);
            }
            _parent = newParent;
            if (newParent != null) {
                newParent._children.Add(this);
            }
            if (worldPositionStays) {
                this.position = position;
                this.rotation = rotation;
                Vector3 parentScale = newParent != null ? newParent.lossyScale : Vector3.one;
                _localScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
            }
            Host.Refresh(_gameObject);
        }

        private static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }
        #endregion

        #region Pose
        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        /// <summary>A point of this transform's space in world space (scale, rotation, position, then the parent's).</summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = _parent == null ? point : _parent.InverseTransformPoint(point);
            p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(Divide(p.x, _localScale.x), Divide(p.y, _localScale.y), Divide(p.z, _localScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        /// <summary>Turns forward at the point, up as near worldUp as it can.</summary>
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1E-10f) {
                rotation = Quaternion.LookRotation(dir, worldUp);
            }
        }
        #endregion
    }
}
