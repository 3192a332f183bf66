/*
 * Changes scene to sceneNum when an object on layer 6 enters, stays in or exits this trigger,
 * depending on the chosen timing. For OnStay, entry starts a timer that Update advances and exit
 * stops. The change then fires on a stay callback once that timer passes stayDuratyion.
 */
using UnityEngine;

public class EventTrigger : MonoBehaviour
{
    public enum Timing
    {
        OnEnter,
        OnStay,
        OnExit
    }
    public enum ParamType
    {
        boolType,
        intType,
        floatType
    }
    [SerializeField] int sceneNum;
    [SerializeField] Timing timing;
    [SerializeField] float stayDuratyion;
    float stayTimer;
    bool isStay;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (isStay)
        {
            stayTimer += Time.deltaTime;
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        Debug.Log("Enter");
        // OnStay entry resets and starts the timer, then returns, so the enter-timing check below
        // never runs in that mode.
        if (timing == Timing.OnStay && other.gameObject.layer == 6)
        {
            stayTimer = 0;
            isStay = true;
            return;
        }
        if (timing != Timing.OnEnter)
        {
            return;
        }
        if (other.gameObject.layer == 6)
        {
            SceneChange();
        }
    }

    public void OnTriggerStay(Collider other)
    {
        if (timing != Timing.OnStay)
        {
            return;
        }
        // Example: with stayDuratyion 2, the change fires on the first stay callback after more
        // than 2 s inside.
        if (other.gameObject.layer == 6 && stayTimer > stayDuratyion)
        {
            SceneChange();
        }
    }

    public void OnTriggerExit(Collider other)
    {
        Debug.Log(other.gameObject.layer);
        if (timing == Timing.OnStay && other.gameObject.layer == 6)
        {
            isStay = false;
            return;
        }
        if (timing != Timing.OnExit)
        {
            return;
        }
        if(other.gameObject.layer == 6)
        {
            SceneChange();
        }
    }

    void SceneChange()
    {
        SceneRoot.Instance.SceneChange(sceneNum);
    }
}
