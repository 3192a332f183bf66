// Stand-in for Unity's Transform and RectTransform (the engine is not here): a local pose under a parent; world values go through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value); }
        }

        public Vector3 position
        {
            get { return parentField == null ? m_LocalPosition : parentField.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? m_LocalRotation : parentField.rotation * m_LocalRotation; }
            set { m_LocalRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return parentField == null ? m_LocalScale : Vector3.Scale(parentField.lossyScale, m_LocalScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return parentField == null ? local : parentField.localToWorldMatrix * local;
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return parentField == null ? inParent : parentField.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentField == null ? p : parentField.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition);
            return new Vector3(SafeDivide(v.x, m_LocalScale.x), SafeDivide(v.y, m_LocalScale.y), SafeDivide(v.z, m_LocalScale.z));
        }

        static float SafeDivide(float a, float b) { return b == 0f ? 0f : a / b; }

        // Local space, as Unity's default Space.Self.
        public void Rotate(Vector3 eulers) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// Enumerates a copy of the child list, so every child is visited even if children are
        /// moved or destroyed during a foreach; Unity walks the live list by index, where moving a
        /// child away skips its next sibling.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        // The world pose (position, rotation, scale) is kept unless worldPositionStays is false.
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, parentField)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Host.ChangeActivation(this, () =>
            {
                if (parentField != null) Host.RemoveRef(parentField.children, this);
                parentField = newParent;
                if (newParent != null) newParent.children.Add(this);
                if (!worldPositionStays) return;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                m_LocalScale = new Vector3(SafeDivide(scale.x, parentScale.x), SafeDivide(scale.y, parentScale.y), SafeDivide(scale.z, parentScale.z));
                rotation = rot;
                position = pos;
            });
        }

        // For copies: parent without touching pose or activation.
        internal void SetParentRaw(Transform newParent)
        {
            parentField = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        // Puts another transform (a RectTransform) in this one's place: same pose, parent and children.
        internal void ReplaceWith(Transform other)
        {
            other.m_LocalPosition = m_LocalPosition;
            other.m_LocalRotation = m_LocalRotation;
            other.m_LocalScale = m_LocalScale;
            other.parentField = parentField;
            if (parentField != null) parentField.children[parentField.children.FindIndex(c => ReferenceEquals(c, this))] = other;
            foreach (Transform child in children)
            {
                child.parentField = other;
                other.children.Add(child);
            }
            children.Clear();
            other.gameObject = gameObject;
            gameObject.components[0] = other;
            destroyed = true;
        }
    }

    /// <summary>
    /// Only sizeDelta is kept; anchors, pivot and the layout Unity drives from them are absent, so
    /// size never moves or stretches the transform.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
    }
}
