// Stand-in for Unity's Collider, BoxCollider and MeshCollider (the engine is not here): each is a box along the world axes.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        static int nextId;
        internal readonly int id = ++nextId;

        // The Rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        // The world box of this collider; false when it has no shape.
        internal virtual bool GetBox(out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            return false;
        }

        // The world-axis box around local points carried through the transform.
        internal bool BoxAround(Vector3[] localPoints, out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            if (localPoints == null || localPoints.Length == 0) return false;
            Matrix4x4 m = transform.localToWorldMatrix;
            min = max = m.MultiplyPoint3x4(localPoints[0]);
            foreach (Vector3 p in localPoints)
            {
                Vector3 w = m.MultiplyPoint3x4(p);
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
            return true;
        }
    }

    // size and center are in local space: the box follows the transform's position and lossy scale
    // (a rotated object gets the world-axis box around its turned corners).
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool GetBox(out Vector3 min, out Vector3 max)
        {
            Vector3 h = size / 2f;
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
                corners[i] = center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
            return BoxAround(corners, out min, out max);
        }
    }

    // The world box around its mesh's vertices; no shape without a mesh.
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;

        internal override bool GetBox(out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            return sharedMesh != null && BoxAround(sharedMesh.vertices, out min, out max);
        }
    }
}
