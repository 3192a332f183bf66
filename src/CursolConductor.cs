/*
 * A singleton list of ChoicesControllers. activate registers the given controller and calls
 * Deactivate on every other registered one, so no other registered controller stays active.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 選択肢のカーソルの指揮者
/// キーを受け取る選択肢(ChoicesController)は一度に一つだけ
/// </summary>
public class CursolConductor : MonoBehaviour
{
    public static CursolConductor Instance;

    List<ChoicesController> controllers = new List<ChoicesController>();

    void Awake()
    {
        Instance = this;
    }

    public void Regist(ChoicesController controller)
    {
        if (!controllers.Contains(controller))
        {
            controllers.Add(controller);
        }
    }

    public void Remove(ChoicesController controller)
    {
        controllers.Remove(controller);
    }

    //指定のもの以外をすべて非activateにする
    public void activate(ChoicesController controller)
    {
        Regist(controller);
        // Iterates over a copy so Deactivate can register or remove controllers without breaking
        // the loop; null entries are skipped.
        foreach (var other in new List<ChoicesController>(controllers))
        {
            if (other != null && other != controller)
            {
                other.Deactivate();
            }
        }
    }
}
