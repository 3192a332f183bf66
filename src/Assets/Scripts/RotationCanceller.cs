/*
 * Each frame, turns and shifts target against gazeTarget's horizontal heading and movement.
 */
using UnityEngine;

public class RotationCanceller : MonoBehaviour
{
    [SerializeField] public Transform target;
    [SerializeField] public  Transform gazeTarget;
    [SerializeField] float positionRate;

    Vector3 targetStartPosition;
    Vector3 gazeStartPosition;
    // Start is called before the first frame update
    void Start()
    {
        targetStartPosition = target.position;
        gazeStartPosition = gazeTarget.position;
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 upV2 = new Vector2(gazeTarget.forward.x, gazeTarget.forward.z);
        // The heading is Atan2(z, x) minus 90 degrees, so forward (0, 0, 1) gives 0 and (1, 0, 0)
        // gives -90. This value is added to target's current yaw every frame.
        float radUp = Mathf.Atan2(upV2.y, upV2.x);

        Debug.DrawRay(transform.position+ new Vector3(0, 1, 0) , new Vector3(upV2.x, 0, upV2.y) * 1, Color.red);
        Debug.DrawRay(transform.position + new Vector3(0, 1, 0), new Vector3(0,0, 1) * 1, Color.blue);

        Debug.Log(radUp * 180 / Mathf.PI - 90);

        target.rotation = Quaternion.Euler(target.rotation.eulerAngles.x, target.rotation.eulerAngles.y + (radUp * 180 / Mathf.PI - 90), target.rotation.eulerAngles.z);

        // target's x and z are moved by minus gazeTarget's total XZ displacement since Start, and
        // this is applied again each frame.
        Vector3 currentPositionForGaze= gazeTarget.position - gazeStartPosition;
        Debug.Log(currentPositionForGaze);
        target.transform.position = new Vector3(target.transform.position.x - currentPositionForGaze.x, target.transform.position.y, target.transform.position.z - currentPositionForGaze.z);
    }
}
