// Stand-in for Unity's Camera (nothing is drawn here): its settings only.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float farClipPlane = 1000f;
    }
}
