// Stand-in for Unity's Ray, RaycastHit, Collision and LayerMask (the engine is not here).
namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction
        {
            get { return m_Direction; }
            set { m_Direction = value.normalized; }
        }

        public Vector3 GetPoint(float distance) => origin + m_Direction * distance;
    }

    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Collider collider { get; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
        public float distance { get; }
        /// <summary>
        /// The collider's transform here; Unity gives the attached Rigidbody's transform when there
        /// is one.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }

    // What OnCollisionEnter receives: the other side of the contact.
    public class Collision
    {
        internal Collision(Collider collider, Rigidbody rigidbody)
        {
            this.collider = collider;
            this.rigidbody = rigidbody;
        }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        /// <summary>
        /// The collider's object here; Unity gives the Rigidbody's object when there is one.
        /// </summary>
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct LayerMask
    {
        int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };
    }
}
