// Stand-in for Unity's Rigidbody and ForceMode (the engine is not here): velocity, gravity and forces, moved by Physics.Simulate.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2,
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true;

        Vector3 acceleration;     // from Force / Acceleration, applied over the next step
        Vector3 velocityChange;   // from Impulse / VelocityChange, applied at the next step
        bool moveRequested;
        Vector3 moveTarget;

        public Vector3 velocity { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        // Carried out at the next physics step.
        public void MovePosition(Vector3 target)
        {
            moveRequested = true;
            moveTarget = target;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float m = mass > 1e-7f ? mass : 1e-7f;
            if (mode == ForceMode.Force) acceleration += force / m;
            else if (mode == ForceMode.Acceleration) acceleration += force;
            else if (mode == ForceMode.Impulse) velocityChange += force / m;
            else velocityChange += force;
        }


        // One step: the requested move, gravity and forces, then the move by velocity,
        // stopped on the top face of the highest non-trigger box that the body's bottom passes while falling.
        internal void Step(float dt, Physics.Entry[] own, Physics.Entry[] all)
        {
            if (moveRequested)
            {
                transform.position = moveTarget;
                moveRequested = false;
            }
            Vector3 v = velocity + acceleration * dt + velocityChange;
            if (useGravity) v += Physics.gravity * dt;
            acceleration = velocityChange = Vector3.zero;
            Vector3 delta = v * dt;

            bool solid = false;
            Vector3 min = Vector3.zero, max = Vector3.zero;
            foreach (Physics.Entry e in own)
            {
                e.Refresh();
                if (e.collider.isTrigger || !e.hasBox) continue;
                min = solid ? Vector3.Min(min, e.min) : e.min;
                max = solid ? Vector3.Max(max, e.max) : e.max;
                solid = true;
            }
            // Only a falling body landing on the top face of a box is resolved here; Unity's
            // solver also handles sideways and upward contacts, rotation, friction and bounce.
            if (solid && delta.y < 0f)
            {
                float bottom = min.y, newBottom = min.y + delta.y, ground = float.NegativeInfinity;
                foreach (Physics.Entry e in all)
                {
                    if (e.body == this || e.collider.isTrigger || !e.hasBox) continue;
                    if (e.max.y > bottom + 1e-4f || e.max.y <= newBottom || e.max.y <= ground) continue;
                    if (e.min.x >= max.x + delta.x || e.max.x <= min.x + delta.x) continue;
                    if (e.min.z >= max.z + delta.z || e.max.z <= min.z + delta.z) continue;
                    ground = e.max.y;
                }
                if (ground > float.NegativeInfinity)
                {
                    delta.y = ground - bottom;
                    v.y = 0f;
                }
            }
            velocity = v;
            transform.position += delta;
            foreach (Physics.Entry e in own) e.Refresh();
        }
    }
}
