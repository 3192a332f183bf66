/*
 * Drives the first-person player each frame from InputManager. Turning, walking, jumping and menu
 * opening all read input there and pass motion on to MyCharacterController. The flags canMove,
 * gravityEnable, isGrab and isShowMenu are shared between these per-frame checks and the public
 * calls other scripts make. The class also moves the pointer ray between hand and camera when the
 * controller sits still, recenters the VR rig, shakes the view, and on death fades to red before
 * reloading or respawning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

public class Player : CharacterBase
{
    private MyCharacterController characterController;

    //ここに歩くスピードを書く。
    public float moveSpeed = 4f;

    public Camera mainCamera;
    public GameObject OffsetObj;

    public PlayerScreenCanvas canvas;

    public float gravity;
    public float jumpPower;
    public float jumpVelocity;
    public float jumpTimeDefault;
    float jumpLifetime;
    bool beforeIsGlound = false;
    bool beforeJumpInput = false;
    public bool gravityEnable = false;


    public bool isGround = false;

    bool canMove;

    float menuTimer;

    bool isClickTurn = false;

    public bool immortal = false;
    public bool canRespawn = false;

    bool isForceMove = false;
    float foeceMoveDuration = 0;
    Vector3 moveTargetPosition;
    float forceMoveSpeed = 0;

    bool isShowMenu = false;

    public Transform playerCanvasPosition;

    // Start is called before the first frame update
    void Start()
    {
        characterController = GetComponent<MyCharacterController>();
        gravityEnable = true;

        canMove = true;
        HP = 1.0f;

        isControllerActive = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Rotation runs before walking, so movement uses this frame's camera direction.
        RotationControl();
        GrabControl();
        GravityCheck();
        WalkCheck();
        UISummonCheck();
        ForceMoveCheck();
        CastRay();
        ControllerActiveCheck();
        ResetVRPositionCheck();
    }

    #region VR_Control
    [SerializeField]
    private Transform R_Hand;

    [SerializeField]
    private GameObject penModel;

    [SerializeField]
    private UIPhisicsRayCaster handRaycaster;

    [SerializeField]
    private UIPhisicsRayCaster cameraRaycaster;

    [SerializeField]
    private Transform cameraPos;

    [SerializeField]
    private Transform rotationOffset;

    [SerializeField]
    private Transform positionOffset;

    Vector3 beforeR_HandPos;

    float controllerDeactiveTimer = 0;

    bool isControllerActive = true;


    private void ControllerActiveCheck()
    {
        if (R_Hand == null) return;
        // Any change of position resets the idle timer. After more than one second without change,
        // the pointer ray moves from the hand to the camera, and the first movement afterwards
        // switches it back.
        if (beforeR_HandPos == R_Hand.transform.localPosition)
        {
            controllerDeactiveTimer += Time.deltaTime;
        }
        else
        {
            controllerDeactiveTimer = 0;
        }
        beforeR_HandPos = R_Hand.transform.localPosition;

        if (controllerDeactiveTimer > 1f && isControllerActive)
        {
            handRaycaster.gameObject.SetActive(false);
            cameraRaycaster.gameObject.SetActive(true);
            isControllerActive = false;
        }
        else if (isControllerActive == false && controllerDeactiveTimer < 1f)
        {
            handRaycaster.gameObject.SetActive(true);
            cameraRaycaster.gameObject.SetActive(false);
            isControllerActive = true;
        }
    }

    public bool isLockVR = false;
    private void ResetVRPositionCheck()
    {
        InputManager input = InputManager.instance;
        if (input.AskInput(InputManager.InputType.ResetVRPosition))
        {
            ResetVRPosition();
        }

        // While grabbed with isLockVR set, the horizontal recenter runs every frame, without the
        // rotation reset.
        if(isGrab && isLockVR) LockVRPosition();
    }

    public void ResetVRPosition()
    {

        if (InputManager.isVR == false) return;

        positionOffset.transform.localPosition = Vector3.zero; 
        // The offset was just zeroed, so this is the camera's local position negated. A camera at
        // (0.3, 1.6, -0.2) gives (-0.3, 0, 0.2), and the height is kept at 0.
        Vector3 offset = positionOffset.localPosition - cameraPos.localPosition;
        positionOffset.localPosition = new Vector3(offset.x, 0, offset.z);


        // Yaw becomes the negated camera yaw, and the existing pitch and roll of the offset are
        // kept.
        rotationOffset.transform.localRotation
            = Quaternion.Euler(rotationOffset.transform.localEulerAngles.x, -this.cameraPos.transform.localEulerAngles.y, rotationOffset.transform.localEulerAngles.z);


    }

    public void LockVRPosition()
    {

        if (InputManager.isVR == false) return;

        positionOffset.transform.localPosition = Vector3.zero;
        Vector3 offset = positionOffset.localPosition - cameraPos.localPosition;
        positionOffset.localPosition = new Vector3(offset.x, 0, offset.z);
    }

    #endregion

    private void UISummonCheck()
    {
        menuTimer += Time.deltaTime;

        // The menu key is ignored until 0.2 s after the last open or close, because menuTimer is
        // reset in both places.
        if (menuTimer < 0.2f) return;

        InputManager input = InputManager.instance;

        if (input.AskInput(InputManager.InputType.Esc))
        {
            if (!isShowMenu)
            {
                SummonMenu();
                isShowMenu = true;
                menuTimer = 0;
            }
        }
    }

    private void WalkCheck()
    {
        if (canMove == false) return;

        InputManager input = InputManager.instance;
        Vector3 vector = Vector3.zero;

        if (input.GetIsRock()) return;

        float speedMagaio = 1f;

        if (input.AskInput(InputManager.InputType.Dash))
        {
            speedMagaio = 2;
        }

        // Camera vectors are flattened to the horizontal, so looking up or down shortens them.
        // With the camera pitched 60 degrees down, the forward part has length 0.5.
        if (input.AskInput(InputManager.InputType.Foward))
        {
            vector += new Vector3(mainCamera.transform.forward.x, 0, mainCamera.transform.forward.z);
        }

        if (input.AskInput(InputManager.InputType.Left))
        {
            Vector3 vecTmp = new Vector3(mainCamera.transform.right.x * -1, 0, mainCamera.transform.right.z * -1);
            vector += vecTmp;
        }

        if (input.AskInput(InputManager.InputType.Right))
        {
            Vector3 vecTmp = new Vector3(mainCamera.transform.right.x, 0, mainCamera.transform.right.z);
            vector += vecTmp;
        }

        if (input.AskInput(InputManager.InputType.Back))
        {
            Vector3 vecTmp = new Vector3(mainCamera.transform.forward.x * -1, 0, mainCamera.transform.forward.z * -1);
            vector += vecTmp;
        }

        // Trackpad input replaces any key direction and always uses double speed. Its x steers
        // along camera right and its y along camera forward.
        if(input.AskVRTrackPadInput().magnitude > 0f)
        {
            vector = new Vector3(mainCamera.transform.right.x * input.AskVRTrackPadInput().x, 0, mainCamera.transform.right.z * input.AskVRTrackPadInput().x);
            vector += new Vector3(mainCamera.transform.forward.x * input.AskVRTrackPadInput().y, 0, mainCamera.transform.forward.z * input.AskVRTrackPadInput().y);
            speedMagaio = 2;
        }

        if (vector.magnitude > 0)
        {
            // Only vectors longer than 1 are normalized. Diagonal keys (about 1.41 with a level
            // camera) are capped at 1, while a partly tilted trackpad keeps its smaller length.
            if(vector.magnitude > 1)
            {
                vector = Vector3.Normalize(vector);
            }

            // With moveSpeed 4, dash and 60 fps this moves 4 * 2 / 60 ≈ 0.13 units per frame, or 8
            // units per second.
            characterController.Move(vector * moveSpeed * speedMagaio * Time.deltaTime);
        }
    }

    private void RotationControl()
    {
        InputManager input = InputManager.instance;
        if (input.GetIsRock()) return;

        Vector2 mousePower = input.AskMouseMove();

        this.transform.Rotate(0, mousePower.x, 0);

        // Snap turns fire once per press because isClickTurn clears only when both turn inputs are
        // released. Pressing both in one frame turns left only.
        if(input.AskInput(InputManager.InputType.TurnLeft) == false && input.AskInput(InputManager.InputType.TurnRight) == false)
        {
            isClickTurn = false;
        }


        //左旋回
        if (input.AskInput(InputManager.InputType.TurnLeft) && isClickTurn == false)
        {
            this.transform.Rotate(0, -30f, 0);
            isClickTurn = true;
        }
        //右旋回
        if (input.AskInput(InputManager.InputType.TurnRight) && isClickTurn == false)
        {
            this.transform.Rotate(0, 30f, 0);
            isClickTurn = true;
        }

        mainCamera.transform.Rotate(-mousePower.y, 0, 0);
    }

    void GrabControl()
    {
        if (isGrab)
        {
            transform.localPosition = Vector3.zero;
        }
    }

    void ForceMoveCheck()
    {
        if (isForceMove)
        {
            // The move ends when the time runs out or when the player is within 0.2 units of the
            // target. The direction includes height, so the pull can be vertical too.
            foeceMoveDuration -= Time.deltaTime;

            if (foeceMoveDuration < 0)
            {
                isForceMove = false;
                return;
            }

            Vector3 vector = moveTargetPosition - this.transform.position;
            if (vector.magnitude < 0.2f)
            {
                isForceMove = false;
                return;
            }

            vector.Normalize();

            characterController.Move(vector * forceMoveSpeed * Time.deltaTime);
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        // Set on any collision and cleared when a jump starts; whether a jump may start is decided
        // by the raycast in GravityCheck.
        isGround = true;
    }

    private void GravityCheck()
    {
        // Applied before the early returns, so changes from TakeGrab or ResetGrab take effect even
        // when movement is locked.
        characterController.GravityEnable(gravityEnable);

        if (canMove == false) return;

        if (!gravityEnable) return;

        if (InputManager.instance.GetIsRock()) return;

        // The ray starts 0.1 above the pivot and reaches 0.11, so ground counts only within 0.01
        // below the pivot.
        Vector3 origin = this.transform.position + new Vector3(0, 0.1f, 0);

        Ray ray = new Ray(origin, Vector3.down);
        bool isGrounded = Physics.Raycast(ray, out RaycastHit hit, 0.11f);
        Debug.DrawRay(transform.position + new Vector3(0, 0.1f, 0), Vector3.down * 0.11f, Color.red);

        Vector3 movePower = Vector3.zero;

        bool isJumpInpul = false;

        bool jumpInput= InputManager.instance.AskInput(InputManager.InputType.Jump);

        if (beforeJumpInput && !jumpInput)
        {
            jumpLifetime = 0;
        }

        // This checks the held state, not a new press, so holding jump jumps again on landing. On
        // other frames a zero force is passed, which does nothing.
        if (isGrounded == true & jumpInput == true)
        {
            jumpVelocity = jumpPower;
            isJumpInpul = true;
            isGround = false;

        }
        else
        {
            jumpVelocity = 0;
        }

        movePower = new Vector3(0, jumpVelocity, 0);
        characterController.Jump(movePower, isJumpInpul);
        beforeJumpInput = jumpInput;
        beforeIsGlound = isGrounded;
    }

    public void ShakeGround(Transform startPoint, float power, float time,float range)
    {
        float magnitude = Vector3.Distance(this.transform.position, startPoint.position);
        if(magnitude > range)
        {
            return;
        }

        // Power falls off linearly with distance, e.g. power 1 at half the range becomes 0.5.
        power *= 1 - (magnitude / range);

        StartCoroutine(InnerShakeGround(power, time));
    }

    bool isGrab = false;
    /// <summary>
    /// Gravity turns off at once and velocity clears on the next physics step. ResetGrab only sets
    /// the flags, and GravityCheck restores gravity on the next Update.
    /// </summary>
    public void TakeGrab()
    {
        gravityEnable = false;
        characterController.GravityEnable(gravityEnable);
        characterController.Stop();
        isGrab = true;
    }

    public void ResetGrab()
    {
        gravityEnable = true;
        isGrab = false;
    }

    public void DontMove()
    {
        canMove = false;
    }

    public void permissionMove()
    {
        canMove = true;
    }


    public void ForceMove(Vector3 targetVector, float speed, float duration)
    {
        moveTargetPosition = targetVector;
        isForceMove = true;
        foeceMoveDuration = duration;
        forceMoveSpeed = speed;
    }

    public IEnumerator InnerShakeGround(float power, float time)
    {
        float duration = time;
        float durationOrigin = time;
        int frame = 0;
        float powerOrigin = power;

        while (duration > 0)
        {
            // While input is locked, the offset is reset and the amplitude is zero, but the
            // countdown continues.
            if (InputManager.instance.GetIsRock())
            {
                power = 0;
                OffsetObj.transform.localPosition = Vector3.zero;
            }
            else power = powerOrigin;

            frame++;
            // Up and down steps alternate every 1/60 s, and the remaining time drops by 1/30 on
            // each up step, so a shake lasts about time seconds. The amplitude is power/10 scaled
            // by the remaining fraction: power 1 starts at 0.1 and fades toward 0.
            if (frame % 2 == 0)
            {
                OffsetObj.transform.localPosition += new Vector3(0, power * (1 - (durationOrigin - duration) / durationOrigin) / 10, 0);
                duration -= 1f / 30;
            }
            else
            {
                OffsetObj.transform.localPosition -= new Vector3(0, power * (1 - (durationOrigin - duration) / durationOrigin) / 10, 0);
            }
            yield return new WaitForSeconds(1f / 60);
        }
        this.OffsetObj.transform.localPosition = Vector3.zero;
    }

    public void SummonMenu()
    {
        GameObject menuOb = ReverieUtil.AddChild(this.canvas.gameObject, Resources.Load("Prefabs/Core/Menu") as GameObject);

        menuOb.transform.localPosition = new Vector3(0, 0, 0);
        menuOb.transform.localRotation = Quaternion.Euler(0f, 0, 0);

        // Closing clears isShowMenu and restarts the 0.2 s key lockout in UISummonCheck.
        menuOb.GetComponent<Menu>().SetCloseAction(() => { isShowMenu = false; this.menuTimer = 0; });

        this.canvas.Forrow();
    }

    public void CastRay()
    {
        var rayOrigin = mainCamera.transform.position + new Vector3(0, 0, 0);
        var rayDirection = mainCamera.transform.forward;
        // The mask covers layers 0, 3 and 13. Only layer 13 hits are reported, but hits on the
        // other two still stop the ray before anything behind them.
        int mask = (1) | (1 << 3) | (1 << 13);

        if (Physics.Raycast(new Ray(rayOrigin, rayDirection), out RaycastHit hit, 1000f, mask))
        {
            if (hit.collider.gameObject.layer == 13)
            {
                RayRaceiver ray = hit.collider.gameObject.GetComponent<RayRaceiver>();
                if (ray != null)
                {
                    ray.RayReceive();
                }
            }
        }
    }

    public override void OnDie()
    {
        OverScreenCanvas.instance.StartBlackOut(0.5f);
        // StartBlackOut has just set the image black, so adding 255 red over 0.01 s turns it red
        // while the alpha fade-in continues for 0.5 s.
        OverScreenCanvas.instance.OverColoeChange(255, 0, 0, 0.01f);
        AudioManager.Instance.PlaySE("bornBreak", 1.0f);
        StartCoroutine(InnerDie());

        Debug.Log("die");
    }

    public IEnumerator InnerDie()
    {
        float duration = 1.0f;

        while (duration > 0)
        {
            duration -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // After one second, a mortal player reloads the scene. An immortal one waits two more
        // seconds, fades back in over 2 s and gets HP 1. Immortality covers only one death, since
        // it is cleared at the end.
        if (immortal == false)
        {
            SceneRoot.Instance.ReloadSceneWithOutBlackOutIn();
        }
        else
        {
            duration = 2;
        }

        while (duration > 0)
        {
            duration -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        if (immortal)
        {
            OverScreenCanvas.instance.EndBlackOut(2);
            HP = 1;
        }

        StructureBase respawn = SarchTaggedStructure("respawn");
        // Unity's bool check is false for a missing or destroyed object, so without a respawn
        // structure the player stays where it died.
        if (respawn && this.canRespawn)
        {
            this.transform.position = respawn.transform.position;
        }
        immortal = false;
    }
}
