// Stand-in for iTween (a tweening library): ScaleTo moves the local scale to its target, linearly, over "time" seconds of frames.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    [SerializeField] Vector3 from;
    [SerializeField] Vector3 to;
    [SerializeField] float duration;
    [SerializeField] float elapsed;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    // Keys read: "scale" (Vector3) or "x" / "y" / "z", and "time" (seconds, default 1, as iTween). A new ScaleTo replaces a running one;
    // the object keeps one iTween component, disabled when its tween is done.
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Vector3 start = target.transform.localScale;
        Vector3 end = args.Contains("scale") ? (Vector3)args["scale"] : start;
        if (args.Contains("x")) end.x = Convert.ToSingle(args["x"]);
        if (args.Contains("y")) end.y = Convert.ToSingle(args["y"]);
        if (args.Contains("z")) end.z = Convert.ToSingle(args["z"]);

        iTween tween = target.GetComponent<iTween>();
        if (tween == null) tween = target.AddComponent<iTween>();
        tween.from = start;
        tween.to = end;
        tween.duration = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.elapsed = 0f;
        tween.enabled = true;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = duration <= 0f ? 1f : Math.Min(elapsed / duration, 1f);
        transform.localScale = from + (to - from) * t;
        if (t >= 1f) enabled = false;
    }
}
