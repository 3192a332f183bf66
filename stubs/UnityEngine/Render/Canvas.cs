// Stand-in for Unity's Canvas, Sprite and ICanvasRaycastFilter (no UI is drawn here).
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
    }

    public class Sprite : Object
    {
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
