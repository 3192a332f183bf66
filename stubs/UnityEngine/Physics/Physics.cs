// Stand-in for Unity's Physics (the engine is not here): raycasts against world-axis boxes, and a plain step
// (gravity, velocity, landing on top faces, trigger and collision messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // The nearest enabled collider on the mask whose box the ray enters within maxDistance;
        // a box that holds the origin is skipped; triggers are hit unless told to Ignore.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            bool found = false;
            bool hitTriggers = queryTriggerInteraction != QueryTriggerInteraction.Ignore;
            foreach (Collider c in Host.LiveComponents<Collider>())
            {
                if (!c.enabled || (c.isTrigger && !hitTriggers) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (!c.GetBox(out Vector3 min, out Vector3 max)) continue;
                if (!Enters(ray, min, max, out float t, out Vector3 normal)) continue;
                if (t > maxDistance || (found && t >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit(c, ray.GetPoint(t), normal, t);
                found = true;
            }
            return found;
        }

        // Slab test: the distance at which the ray enters the box, and the normal of the face it enters by.
        static bool Enters(Ray ray, Vector3 min, Vector3 max, out float tEnter, out Vector3 normal)
        {
            Vector3 o = ray.origin, d = ray.direction;
            tEnter = float.NegativeInfinity;
            normal = Vector3.zero;
            float tExit = float.PositiveInfinity;
            int axis = -1;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                bool outside = o[i] < min[i] || o[i] > max[i];
                inside &= !outside;
                if (d[i] == 0f)
                {
                    if (outside) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tEnter) { tEnter = t1; axis = i; }
                tExit = Math.Min(tExit, t2);
            }
            if (inside || axis < 0 || tEnter > tExit || tEnter < 0f) return false;
            normal[axis] = d[axis] > 0f ? -1f : 1f;
            return true;
        }

        // A live, enabled collider during one step, with its body and world box.
        internal class Entry
        {
            public Collider collider;
            public Rigidbody body;
            public bool hasBox;
            public Vector3 min, max;

            public void Refresh() { hasBox = collider.GetBox(out min, out max); }
        }

        class Contact
        {
            public Entry a, b;
            public bool trigger;
        }

        static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

        // Called by the host once per frame, after FixedUpdate.
        internal static void Simulate(float dt)
        {
            List<Entry> list = new List<Entry>();
            foreach (Collider c in Host.LiveComponents<Collider>())
            {
                if (!c.enabled) continue;
                Entry e = new Entry { collider = c, body = c.attachedRigidbody };
                e.Refresh();
                list.Add(e);
            }
            Entry[] all = list.ToArray();
            foreach (Rigidbody body in Host.LiveComponents<Rigidbody>().ToList())
                body.Step(dt, Array.FindAll(all, e => e.body == body), all);
            SendContacts(all);
        }

        // Pairs that overlap (or touch, for collisions): enter / stay / exit messages against the last step.
        static void SendContacts(Entry[] all)
        {
            Entry[] boxes = all.Where(e => e.hasBox).OrderBy(e => e.min.x).ToArray();
            Dictionary<long, Contact> now = new Dictionary<long, Contact>();
            for (int i = 0; i < boxes.Length; i++)
            {
                for (int j = i + 1; j < boxes.Length && boxes[j].min.x <= boxes[i].max.x; j++)
                {
                    Entry a = boxes[i], b = boxes[j];
                    if (a.min.y > b.max.y || b.min.y > a.max.y || a.min.z > b.max.z || b.min.z > a.max.z) continue;
                    if (a.collider.gameObject == b.collider.gameObject || (a.body != null && a.body == b.body)) continue;
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (!trigger && a.body == null && b.body == null) continue;
                    if (trigger && !Overlap(a, b)) continue;   // a trigger needs a real overlap, a collision a touch
                    if (a.collider.id > b.collider.id) { Entry s = a; a = b; b = s; }
                    now[((long)a.collider.id << 32) | (uint)b.collider.id] = new Contact { a = a, b = b, trigger = trigger };
                }
            }

            Dictionary<long, Contact> before = contacts;
            contacts = now;
            foreach (KeyValuePair<long, Contact> p in now)
            {
                Contact c = p.Value;
                if (!before.ContainsKey(p.Key)) Send(c, c.trigger ? "OnTriggerEnter" : "OnCollisionEnter");
                else if (c.trigger) Send(c, "OnTriggerStay");
            }
            HashSet<Collider> live = new HashSet<Collider>(all.Select(e => e.collider));
            foreach (KeyValuePair<long, Contact> p in before)
            {
                Contact c = p.Value;
                if (c.trigger && !now.ContainsKey(p.Key) && live.Contains(c.a.collider) && live.Contains(c.b.collider))
                    Send(c, "OnTriggerExit");
            }
        }

        static bool Overlap(Entry a, Entry b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;

        // To both sides: the collider's object, and its body's object when that is another one.
        static void Send(Contact c, string message)
        {
            SendTo(c.a, c.b, message, c.trigger);
            SendTo(c.b, c.a, message, c.trigger);
        }

        static void SendTo(Entry to, Entry other, string message, bool trigger)
        {
            object arg = trigger ? (object)other.collider : new Collision(other.collider, other.body);
            to.collider.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (to.body != null && to.body.gameObject != to.collider.gameObject)
                to.body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
