/*
 * Switches a target object on, off or to its opposite state when a collider on layer 6 enters,
 * stays in or leaves this trigger, depending on the chosen timing. For the stay timing, entering
 * starts a timer that Update advances. OnTriggerStay fires once that timer passes the set
 * duration, and leaving cancels the count.
 */
using UnityEngine;
public class ActivateTrigger : MonoBehaviour
{
    [SerializeField]
    GameObject target;
    [SerializeField]
    switchtype operation;
    public enum switchtype
    {
        Active,
        Deactive,
        Toggle
    }
    public enum Timing
    {
        OnEnter,
        OnStay,
        OnExit
    }
    [SerializeField]
    Timing timing;
    [SerializeField]
    float stayDuratyion;
    /// <summary>
    /// Seconds spent inside since the last qualifying enter. It only grows while isStay is set.
    /// </summary>
    float stayTimer;
    bool isStay;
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
        switch (timing)
        {
            case Timing.OnEnter:
                // Colliders on other layers are ignored for every timing.
                if (other.gameObject.layer == 6)
                {
                    SetParam();
                }
                break;
            case Timing.OnStay:
                if (other.gameObject.layer == 6)
                {
                    stayTimer = 0;
                    isStay = true;
                }
                break;
            default:break;
        }
    }
    public void OnTriggerStay(Collider other)
    {
        if (timing != Timing.OnStay)
            return;
        // Firing resets the timer and clears isStay, so Update stops counting. The action then
        // fires once per visit until the next enter restarts the count.
        if (other.gameObject.layer == 6 && stayTimer>stayDuratyion)
        {
            SetParam();
            stayTimer = 0;
            isStay = false;
        }
    }
    public void OnTriggerExit(Collider other)
    {
        Debug.Log(other.gameObject.layer);
         // Leaving during a stay timing cancels the pending action. The timer itself is only
         // zeroed by the next enter.
         if (timing == Timing.OnStay && other.gameObject.layer == 6)
        {
            isStay = false;
            return;
        }
        if (timing != Timing.OnExit)
            return;
        if (other.gameObject.layer == 6)
        {
            SetParam();
        }
    }
    /// <summary>
    /// Toggle reads activeSelf, so it flips the target's own flag whatever its parents' state.
    /// </summary>
    void SetParam()
    {
        switch (operation)
        {
            case switchtype.Active:
                target.SetActive(true);
                break;
            case switchtype.Deactive:
                target.SetActive(false);
                break;
            case switchtype.Toggle:
                target.SetActive(!target.activeSelf);
                break;
        }
    }
}
