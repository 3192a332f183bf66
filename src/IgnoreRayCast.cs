/*
 * Makes its UI element ignore every raycast, so it never receives clicks.
 */
using UnityEngine;

public class IgnoreRayCast : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        //UIがクリックできなくなる
        return false;
    }

    void Update()
    {

    }
}
