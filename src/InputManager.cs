/*
 * Central input source that combines keyboard and mouse with SteamVR actions. Start checks
 * OpenVR.System; without it the XR subsystems are stopped, the screen is set to portrait and isVR
 * becomes false. Start then publishes the static instance and isInit. The cursor is shared through
 * a counter: each AddRock frees and shows it, and RemoveRock locks and hides it once the count is
 * back to zero. AskInput maps each InputType to keys and to the hand's SteamVR actions.
 */
using UnityEngine;
using UnityEngine.XR.Management;
using Valve.VR;

public class InputManager : MonoBehaviour
{
    public static InputManager instance;

    public enum InputType
    {
        //直進
        Foward,

        //左
        Left,

        //右
        Right,

        //後ろ
        Back,

        //ジャンプ
        Jump,

        //ジャンプ以降もほとんど使われていないが残しとく cmpを使っている所は戻しておく・・・
        LeftStic,

        //cmpを使用しているところは戻しておく・・・
        Dash,

        //Escキー
        Esc,

        //ものをつかむ
        Grab,

        //左折
        TurnLeft,
        //右折
        TurnRight,

        //Click, 一度だけ呼び出し
        Click,
        ClickUP,

        ResetVRPosition,
    }



    /// <summary>
    /// Stays true until Start finds no OpenVR system. CreateCollisionForCanvasChild reads it.
    /// </summary>
    public static bool isVR = true;
    public static bool isInit = false;
    [SerializeField]
    SteamVR_Input_Sources hand;
    [SerializeField]
    SteamVR_Input_Sources L_hand;
    [SerializeField]
    SteamVR_Action_Boolean action;
    [SerializeField]
    SteamVR_Action_Boolean menu;

    [SerializeField]
    SteamVR_Action_Boolean teleport;
    [SerializeField]
    SteamVR_Action_Boolean turnLeft;
    [SerializeField]
    SteamVR_Action_Boolean turnRightt;

    [SerializeField]
    SteamVR_Action_Vector2 trackPadVec;

    public float mouseOffset;

    int RockRefferenceCnt;

    // Start is called before the first frame update
    void Start()
    {
        if (OpenVR.System == null)
        {
            XRManagerSettings manager =XRGeneralSettings.Instance.Manager;
            Screen.orientation = ScreenOrientation.Portrait;
            manager.StopSubsystems();
            isVR = false;
        }
        instance = this;
        isInit = true;
        // The starting mode is Confined, but the first time the count returns to zero, RemoveRock
        // uses Locked instead.
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = false;
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Example: after two AddRock calls, one RemoveRock leaves the cursor free. Only the second one
    /// locks and hides it again.
    /// </summary>
    public void AddRock()
    {
        RockRefferenceCnt++;
        if(RockRefferenceCnt > 0)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }
    public void RemoveRock()
    {
        RockRefferenceCnt--;
        // An extra RemoveRock is clamped to zero with a warning, so the next AddRock frees the
        // cursor again.
        if (RockRefferenceCnt < 0)
        {
            Debug.LogWarning("RockRefferenceCntが0未満になった");
            RockRefferenceCnt = 0;
        }
        if (RockRefferenceCnt <= 0)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }
    /// <summary>
    /// Zeroes the counter without changing the cursor's current lock or visibility.
    /// </summary>
    public void ResetAllRock()
    {
        RockRefferenceCnt = 0;
    }
    public bool GetIsRock()
    {
        return RockRefferenceCnt > 0;
    }


    //アップデート関数で毎時正しとマウスアップデートを受ける関数作ろう!!
    //使用感を楽にするため用のやつこれでは個別で受け取れるだけ・・・・
    public bool AskInput( InputType inputType)
    {
        //入力判定
        if (inputType == InputType.Foward)
        {

            return Input.GetKey(KeyCode.W);

        }
        else if (inputType == InputType.Left)
        {
            return Input.GetKey(KeyCode.A);
        }
        else if (inputType == InputType.Back)
        {
            return Input.GetKey(KeyCode.S);
        }
        else if (inputType == InputType.Right)
        {


            return Input.GetKey(KeyCode.D);
        }
        else if (inputType == InputType.Jump)
        {
            // Space on the keyboard, or the teleport action on the configured hand.
            return Input.GetKey(KeyCode.Space) || teleport.GetState(hand);
        }

        //入力判定

        else if (inputType == InputType.Dash)
        {
            return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        }

        else if (inputType == InputType.Esc)
        {
            return Input.GetKey(KeyCode.Escape) || menu.GetState(hand) || menu.GetState(L_hand);
        }
        else if (inputType == InputType.Grab)
        {
            return action.GetState(hand) || Input.GetKey(KeyCode.Return);
        }
        else if (inputType == InputType.TurnLeft)
        {
            return Input.GetKey(KeyCode.Q) || turnLeft.GetState(hand);
        }
        else if (inputType == InputType.TurnRight)
        {
            return Input.GetKey(KeyCode.E) || turnRightt.GetState(hand);
        }
        else if (inputType == InputType.Click)
        {
            // Click and ClickUP are true only on the frame of the press or release. All other
            // types report whether the input is held.
            return Input.GetMouseButtonDown(0) || action.GetStateDown(hand) || Input.GetKeyDown(KeyCode.Return);
        }
        else if (inputType == InputType.ClickUP)
        {
            return Input.GetMouseButtonUp(0) || action.GetStateUp(hand) || Input.GetKeyUp(KeyCode.Return);
        }
        else if (inputType == InputType.ResetVRPosition)
        {
            return Input.GetKey(KeyCode.Tab);
        }
        // Types without a branch, such as LeftStic, always return false.
        return false;

    }
    public Vector2 AskVRTrackPadInput()
    {
        return trackPadVec.axis;
    }
    public Vector2 AskMouseMove()
    {
        float x = Input.GetAxis("Mouse X");
        float y = Input.GetAxis("Mouse Y");
        // The raw mouse delta is scaled by mouseOffset, so 0 turns mouse movement off.
        return new Vector2(x, y) * mouseOffset;
    }
}
