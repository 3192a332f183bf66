// Stand-in for Unity's MeshFilter, Renderer, MeshRenderer and SkinnedMeshRenderer (nothing is drawn): meshes, materials and blend shape weights are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        bool ownsMesh;

        // As in Unity: the first read of `mesh` gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh != null && !ownsMesh)
                {
                    Mesh copy = new Mesh();
                    copy.name = sharedMesh.name + " Instance";
                    copy.CopyFrom(sharedMesh);
                    sharedMesh = copy;
                }
                if (sharedMesh == null) sharedMesh = new Mesh();
                ownsMesh = true;
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                ownsMesh = true;
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        // No per-renderer material copies here: `material` is the same as `sharedMaterial`.
        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public List<float> blendShapeWeights = new List<float>();

        public float GetBlendShapeWeight(int index)
        {
            return index >= 0 && index < blendShapeWeights.Count ? blendShapeWeights[index] : 0f;
        }

        public void SetBlendShapeWeight(int index, float value)
        {
            while (blendShapeWeights.Count <= index) blendShapeWeights.Add(0f);
            blendShapeWeights[index] = value;
        }

        // No bones or blend shapes to apply: the baked mesh is a copy of sharedMesh.
        public void BakeMesh(Mesh mesh)
        {
            mesh.CopyFrom(sharedMesh);
        }
    }
}
