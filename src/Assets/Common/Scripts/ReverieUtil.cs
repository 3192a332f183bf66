/*
 * Helper that the dialogs and windows use to place a new prefab copy under a UI parent.
 */
using UnityEngine;

public static class ReverieUtil
{
    /// <summary>
    /// prefabのインスタンスをparentの子として作る
    /// 位置と回転はリセット、スケールは1、レイヤーは親と同じ
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject obj = Object.Instantiate(prefab);
        // SetParent keeps the world pose by default, and the resets below undo that.
        obj.transform.SetParent(parent.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localScale = Vector3.one;
        obj.layer = parent.layer;
        return obj;
    }
}
