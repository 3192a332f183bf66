// Stand-in for Unity's Mesh and CombineInstance (nothing is drawn here): plain vertex and triangle arrays.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] vertexList = new Vector3[0];
        int[] triangleList = new int[0];

        // As in Unity, the getters hand out copies and the setters take copies.
        public Vector3[] vertices
        {
            get { return (Vector3[])vertexList.Clone(); }
            set { vertexList = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])triangleList.Clone(); }
            set { triangleList = value == null ? new int[0] : (int[])value.Clone(); }
        }

        // Replaces this mesh by every given mesh, its vertices moved by the instance's matrix.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var newVertices = new List<Vector3>();
            var newTriangles = new List<int>();
            foreach (CombineInstance part in combine)
            {
                if (part.mesh == null) continue;
                int offset = newVertices.Count;
                foreach (Vector3 v in part.mesh.vertexList) newVertices.Add(part.transform.MultiplyPoint3x4(v));
                foreach (int index in part.mesh.triangleList) newTriangles.Add(offset + index);
            }
            vertexList = newVertices.ToArray();
            triangleList = newTriangles.ToArray();
        }

        internal void CopyFrom(Mesh source)
        {
            vertexList = source == null ? new Vector3[0] : (Vector3[])source.vertexList.Clone();
            triangleList = source == null ? new int[0] : (int[])source.triangleList.Clone();
        }

        internal override Object CloneAsset()
        {
            Mesh copy = (Mesh)base.CloneAsset();
            copy.CopyFrom(this);
            return copy;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }
}
