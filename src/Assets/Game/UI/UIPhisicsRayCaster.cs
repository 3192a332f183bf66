/*
 * Points from this object's forward direction at UI and layer 11 colliders within 10 units, moves
 * a pointer marker to the hit point, and activates whatever was hit when the Grab input is
 * released. Each frame Update clears the target, casts for layer 11 and then layer 5, and checks
 * the input. Because the UI cast runs second, a UI hit overrides a layer 11 hit.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIPhisicsRayCaster : MonoBehaviour
{

    bool isDownTrigger;
    GameObject hitTarget;
    GameObject hitTaegetTalk;
    [SerializeField]
    Transform pointer;
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        hitTarget = null;
        TalkRayCast();
        UIRayCast();
        CheckTriggerDown();

    }
    void UIRayCast()
    {
        Vector3 start = this.transform.position + new Vector3(0, 0, 0);
        // 1 << 5 is a mask for layer 5, Unity's built-in UI layer.
        int layer = 1 << 5;
        RaycastHit hit;
        bool isHit = Physics.Raycast(
            new Ray(start, this.transform.forward)
            , out hit, 10f, layer
        );
        Debug.DrawRay(this.transform.position + new Vector3(0, 0, 0), this.transform.forward * 11, Color.red);
        if (isHit && hit.collider.gameObject.layer == 5)
        {
            pointer.gameObject.SetActive(true);
            pointer.position = hit.point;
            hitTarget = hit.collider.gameObject;

        }
        else
        {
            // On a miss the pointer is hidden, so a layer 11 hit alone moves the pointer but
            // leaves it hidden.
            pointer.gameObject.SetActive(false);
        }


    }
    void TalkRayCast()
    {
        Vector3 start = this.transform.position + new Vector3(0, 0, 0);
        int layer = 1 << 11;
        RaycastHit hit;
        bool isHit = Physics.Raycast(
            new Ray(start, this.transform.forward)
            , out hit, 10f, layer
        );
        Debug.DrawRay(this.transform.position + new Vector3(0, 0, 0), this.transform.forward * 11, Color.red);
        if (isHit)
        {
            if (hit.collider.gameObject.layer == 11)
            {
                pointer.position = hit.point;
                hitTarget = hit.collider.gameObject;

            }

        }

    }
    //VRコントローラーのクリック感知はInputManager参照
    void CheckTriggerDown()
    {
        if (InputManager.instance.AskInput(InputManager.InputType.Grab))
        {
            isDownTrigger = true;
        }
        // Acts on release, not press. Once Grab was seen held, the first frame it is not held
        // calls OnTriggerUP with that frame's target.
        if (isDownTrigger && !InputManager.instance.AskInput(InputManager.InputType.Grab))
        {
            OnTriggerUP();
            isDownTrigger = false;
        }
    }
    void OnTriggerUP()
    {
        if (hitTarget == null)
        {
            return;
        }
        // An InputField gets focus. Otherwise a Button is clicked through onClick, and anything
        // else is only logged.
        var iff = hitTarget.GetComponent<InputField>();
        if (iff != null)
        {
            iff.Select();
        }
        else
        {
            var b = hitTarget.GetComponent<Button>();
            if (b)
            {
                b.onClick.Invoke();
            }
            else
            {
                Debug.Log("haizannen" + hitTarget.name);
            }
        }
    }
}
