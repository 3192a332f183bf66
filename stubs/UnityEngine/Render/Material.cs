// Stand-in for Unity's Material (no shaders here): a named asset; a .mat file gives one named after the file.
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Material must be built from a shader or another material; this one also has a
    /// parameterless constructor.
    /// </summary>
    public class Material : Object
    {
        internal static Material FromFile(string path)
        {
            Material material = new Material();
            material.name = Path.GetFileNameWithoutExtension(path);
            return material;
        }
    }
}
