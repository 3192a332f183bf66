/*
 * Wraps a Rigidbody so callers can move, jump, stop and toggle gravity. Impulse jumps and stop
 * requests are stored and applied in the next FixedUpdate, where physics runs.
 */
using UnityEngine;

public class MyCharacterController : MonoBehaviour
{
    private Rigidbody rig;

    private Vector3 JumpInpulse = Vector3.zero;

    private bool stop = false;

    // Start is called before the first frame update
    void Start()
    {
        rig = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Move(Vector3 vec)
    {

        rig.MovePosition(rig.position + vec);
    }

    public void GravityEnable(bool enable)
    {
        // Fetched again here so the call works even before Start has run.
        rig = GetComponent<Rigidbody>();
        rig.useGravity = enable;
    }

    public void Jump(Vector3 vector, bool isInpuls)
    {
        if (isInpuls)
        {
            JumpInpulse = vector;
            return;
        }

        rig.AddForce(vector);
    }

    public void Stop()
    {
        stop = true;
    }

    void FixedUpdate()
    {
        if (JumpInpulse != Vector3.zero)
        {
            // Vertical speed is zeroed first, so every impulse jump starts from the same upward
            // velocity even while falling.
            rig.velocity = new Vector3(rig.velocity.x, 0.0f, rig.velocity.z);
            rig.AddForce(JumpInpulse, ForceMode.Impulse);
            JumpInpulse = Vector3.zero;
        }

        if (stop)
        {
            rig.velocity = Vector3.zero;
            stop = false;
        }
    }
}
