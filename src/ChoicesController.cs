/*
 * Moves a selection cursor over a grid of UI buttons using keyboard and gamepad input. Each
 * ChoiceTargetList in buttonsList is a column, currentListIndex picks the column and currentIndex
 * picks a button inside it. Update only acts while the controller is active and at least 0.2 s
 * after the last accepted action. It then handles cancel, the four directions, the enter key, and
 * finally a jump away from a column whose buttons have all been hidden. In vector and
 * simpleAndVector modes, directions and enter are sent by SendMessage to VectorActionTarget
 * instead of moving the cursor. Controllers form chains: entering a button that carries its own
 * ChoicesController activates that one and deactivates this one, and cancelling reactivates
 * preSelf. Each instance registers with CursolConductor in Start and removes itself in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChoicesController : MonoBehaviour
{
    /// <summary>
    /// Direction routing by mode: simple moves the cursor both ways. vertical turns left/right into
    /// moves within the column, and horizontal turns up/down into column changes. vector sends all
    /// four directions and enter to VectorActionTarget. simpleAndVector sends only left/right and
    /// enter there, while up/down still move within the column.
    /// </summary>
    public enum mode
    {
        simple,
        vertical,
        horizontal,
        vector,
        simpleAndVector,
       
    }

    /// <summary>
    /// Outside the branches guarded by choiceMode != vector, the code reads
    /// buttonsList[currentListIndex].buttons[currentIndex] directly, so both indices must point at
    /// an existing button.
    /// </summary>
    public List<ChoiceTargetList> buttonsList;
    /// <summary>
    /// Controller to reactivate when this one is cancelled, either by the cancel input or by
    /// Cansell.
    /// </summary>
    public ChoicesController preSelf;
    /// <summary>
    /// When the cancel input is handled, OnCanselMethodName is sent to this object, if it is set.
    /// </summary>
    public GameObject OnCanselTarget;
    public string OnCanselMethodName;
    /// <summary>
    /// A method name left as the empty string suppresses that message (see CallVectorMethod and
    /// CallVectorEnterMethod).
    /// </summary>
    public GameObject VectorActionTarget;//ベクトルを送る際の対象補
    public string vectorActionMethodName;//べくとるを送る際の対象メゾット名
    public string vectorEnterMethodName;
    /// <summary>
    /// Shown by Activate and hidden by Deactivate. While active it is placed on the selected
    /// button's position.
    /// </summary>
    public GameObject pointer;//ポインター
   
    public mode choiceMode;
    /// <summary>
    /// When true, the parameterless Activate starts again at button 0 of column 0. Otherwise the
    /// last position is kept.
    /// </summary>
    public bool resetOnActivate;
    /// <summary>
    /// When true, the cancel input still reactivates preSelf and notifies OnCanselTarget, but this
    /// controller stays active.
    /// </summary>
    public bool canEscape;
    /// <summary>
    /// When true, only Escape and the Cancel button cancel. The X key and the Fire2 axis are then
    /// ignored.
    /// </summary>
    public bool onlyExitOnEscapeKey;

    protected int currentListIndex;
    protected int currentIndex;
    protected bool isActivate;
    /// <summary>
    /// Seconds since the last accepted action. Update ignores all input until it reaches 0.2, which
    /// throttles held keys to about five steps per second.
    /// </summary>
    protected float successionChecker;

    /// <summary>
    /// Becomes true once no enter input is held. Enter is accepted only after that, so a key still
    /// held from an earlier screen does not confirm straight away.
    /// </summary>
    bool isEnterButtonExit;

    // Start is called before the first frame update
    void Start()
    {

        CursolConductor.Instance.Regist(this);
    }

    // Update is called once per frame
    public void Update()
    {
        
        
        //正直分かりづらいけど読みやすくするより分かりやくかくしちゃう 
        successionChecker += Time.deltaTime;
        // The timer also grows while the controller is inactive, but every Activate resets it. A
        // freshly activated menu therefore waits 0.2 s before it reacts.
        if (!isActivate|| successionChecker < 0.2f)
        {
            return;
        }

        //使用していなければ実行しない
        if(pointer != null)
        {
            // Keeps the pointer on the selected button even when a move changed nothing, for
            // example after a forced index.
            pointer.transform.position = buttonsList[currentListIndex].buttons[currentIndex].transform.position;
        }
        //キャンセル
        if (Input.GetKey(KeyCode.Escape) || Input.GetButton("Cancel") || (!onlyExitOnEscapeKey && (Input.GetKey(KeyCode.X) || Input.GetAxis("Fire2") > 0.9)))
        {

            // Cancel input: the chain steps back to preSelf and OnCanselTarget is notified. The
            // controller then deactivates unless canEscape is set. The return skips movement and
            // enter for this frame.
            if (preSelf != null)
            {
                //前のやつをactivate
                preSelf.Activate();
            }
            if (OnCanselTarget != null)
            {
                OnCanselTarget.SendMessage(OnCanselMethodName);
            }
            if (!canEscape)
            {
                //自分自身を非activate
                Deactivate();
            }

            // Without this reset, a held cancel key would fire again on every frame.
            successionChecker = 0;
            return;
        }
        // The axis thresholds of 0.9 need an almost full stick tilt. Up passes -1 because lower
        // indices lie higher in the column. Each direction is a separate if, so a diagonal can
        // trigger two moves in one frame.
        if (Input.GetKey(KeyCode.UpArrow) || Input.GetAxis("Vertical") > 0.9)
        {
            MoveVertical(-1);
        }
        //縦 下
        if (Input.GetKey(KeyCode.DownArrow) || Input.GetAxis("Vertical") < -0.9)
        {
            MoveVertical(1);
        }
        //横　右
        if (Input.GetKey(KeyCode.RightArrow) || Input.GetAxis("Horizontal") > 0.9)
        {
            MoveHorizontal(1);
        }
        //横
        if (Input.GetKey(KeyCode.LeftArrow) || Input.GetAxis("Horizontal") < -0.9)
        {
            MoveHorizontal(-1);
        }

        //決定キー
        EnterKeyCheck();

        //ドラッグアンドドロップなどでアクティブが変わった場合移動しておく
        if (choiceMode != mode.vector && !checkListIsActive(buttonsList[currentListIndex].buttons))
        {
            // A hidden column is left for the next column with an active button (wrapping round to
            // the first). The button is the next active one after currentIndex in that column, or
            // its first active one.
            currentListIndex = askNextList(1);
            currentIndex = askNextButton(1);
        }
    }
    /// <summary>
    /// Enter is KeypadEnter, Z, or the Fire1 axis above 0.9. It counts as released only when
    /// neither key is held and Fire1 is below 0.1, so an axis value between 0.1 and 0.9 changes
    /// neither state.
    /// </summary>
    protected void EnterKeyCheck()
    {
        //何も押されていなければisEnterButtonExitにtrue
        //ボタンを押したままシーンを変えた場合を考慮している
        bool isEnterKeyPressed = Input.GetKey(KeyCode.KeypadEnter) || Input.GetKey(KeyCode.Z);
        bool isFireReleased = Input.GetAxis("Fire1") < 0.1;
        if (!isEnterKeyPressed & isFireReleased)
        {
            isEnterButtonExit = true;
        }
        if (Input.GetKey(KeyCode.KeypadEnter) || Input.GetKey(KeyCode.Z) || Input.GetAxis("Fire1") > 0.9)
        {
            // Refuses every press until a full release has been seen since the last accepted press
            // or Activate.
            if (!isEnterButtonExit)
            {
                //1度でも押されていない状態になったのを確認するまでは受け付けない
                return;
            }
            isEnterButtonExit = false;
            // In the vector modes, enter only goes to VectorActionTarget. The selected button is
            // not clicked and no nested controller is opened.
            if (choiceMode == mode.vector || choiceMode == mode.simpleAndVector)
            {
                
                CallVectorEnterMethod();
                return;
            }
            
            //アクティブかどうかを調べる
            if (buttonsList[currentListIndex].buttons[currentIndex].IsActive())
            {
                //ボタンの処理
                buttonsList[currentListIndex].buttons[currentIndex].onClick.Invoke();
            }

            // The nested controller is opened after onClick, which only runs if the button is
            // active and enabled. The nested controller takes over input and this one deactivates.
            if (buttonsList[currentListIndex].buttons[currentIndex].GetComponent<ChoicesController>() != null)
            {
                //新しい選択肢の表示
                buttonsList[currentListIndex].buttons[currentIndex].GetComponent<ChoicesController>().Activate();
                //以前の選択肢の廃絶
                Deactivate();
            }


            //選択肢のやつを選択した場所に移動させる
            pointer.transform.position = buttonsList[currentListIndex].buttons[currentIndex].transform.position;
            // Throttles repeats so that holding enter cannot trigger the next press within 0.2 s.
            successionChecker = 0;
        }

    }
    /// <summary>
    /// Cancel entry point called from code, such as askNextList when no column has an active
    /// button. Unlike the cancel input, it always deactivates, whatever canEscape says, and it does
    /// not notify OnCanselTarget.
    /// </summary>
    public void Cansell()
    {
        if (preSelf != null)
        {
            //前のやつをactivate
            preSelf.Activate();
        }

        //自分自身を非activate
        Deactivate();
        successionChecker = 0;

    }
    /// <summary>
    /// vec -1 moves up and +1 moves down. In the normal case the cursor steps to the next active
    /// button in the current column, wrapping at the ends. It then notifies any ChoiceReceptor on
    /// that button, moves the pointer, restarts the 0.2 s throttle and plays the choice sound
    /// effect.
    /// </summary>
    protected void MoveVertical(int vec)
    {

        // horizontal has no vertical axis, so up/down become column changes. MoveHorizontal does
        // not redirect back in this mode, so there is no loop.
        if (choiceMode == mode.horizontal)
        {
            //選択肢の向きが縦ではなかった時はどうすんねん
            //って要望が違くなったので入れておく(多分いらんので管理はずさん気付いてください)
            MoveHorizontal(vec);
            return;
        }
        else if (choiceMode == mode.vector)
        {
            //選択肢の向きが縦ではなかった時はどうすんねん
            //って要望が違くなったので入れておく(多分いらんので管理はずさん気付いてください)
            if (vec == -1)
            {
                // Follows the same sign rule as the index: -1 is upward on screen, so it maps to
                // Vector2.up.
                CallVectorMethod(Vector2.up);
                
            }
            else
            {
                CallVectorMethod(Vector2.down);
            }
            return;

        }
        //currentIndexプラスで下にいくため下のindexを調べる
        currentIndex = askNextButton(vec);

        // Calls OnChoice on a ChoiceReceptor attached to the newly selected button, if there is
        // one.
        if (buttonsList[currentListIndex].buttons[currentIndex].GetComponent<ChoiceReceptor>() != null)
        {
            //ボタンの上に置かれてたらすでに置かれてる感出す
            buttonsList[currentListIndex].buttons[currentIndex].GetComponent<ChoiceReceptor>().OnChoice();
        }

        //選択肢のやつを選択した場所に移動させる
        pointer.transform.position= buttonsList[currentListIndex].buttons[currentIndex].transform.position;
        successionChecker = 0;
        AudioManager.Instance.PlaySE(Common.CHOICE_COMMON_SE, 0.5f);
    }
    /// <summary>
    /// vec -1 moves left and +1 moves right. In the normal case the cursor moves to the next column
    /// with an active button, wrapping at the ends. askNextButton(0) then picks the nearest active
    /// button at or above the old row. For example, with active rows 1 and 4 and currentIndex 3 it
    /// lands on 1. With currentIndex 0 it wraps to 4.
    /// </summary>
    protected void MoveHorizontal(int vec)
    {
        if (choiceMode == mode.vertical)
        {
            //選択肢の向きが横ではなかった時はどうすんねん
            //って要望が違くなったので入れておく(多分いらんので管理はずさん気付いてください)
            MoveVertical(vec);
            return;
        }
        else if (choiceMode == mode.vector || choiceMode == mode.simpleAndVector)
        {
            //選択肢の向きが縦ではなかった時はどうすんねん
            //って要望が違くなったので入れておく(多分いらんので管理はずさん気付いてください)
            if (vec == -1)
            {
                CallVectorMethod(Vector2.left);
            }
            else
            {
                CallVectorMethod(Vector2.right);
            }
            return;
        }
        currentListIndex = askNextList(vec);
        //変更されたのでcurrentindexをリセットする
        currentIndex = askNextButton(0);
        // The new column's ChoiceTargetList sends its MethodName to its Target.
        buttonsList[currentListIndex].OnChoice();

        if (buttonsList[currentListIndex].buttons[currentIndex].GetComponent<ChoiceReceptor>() != null)
        {
            //ボタンの上に置かれてたらすでに置かれてる感出す
            buttonsList[currentListIndex].buttons[currentIndex].GetComponent<ChoiceReceptor>().OnChoice();
        }

        //選択肢のやつを選択した場所に移動させる
        pointer.transform.position = buttonsList[currentListIndex].buttons[currentIndex].transform.position;
        successionChecker = 0;
        AudioManager.Instance.PlaySE(Common.CHOICE_COMMON_SE, 0.5f);
    }

    /// <summary>
    /// The timer is reset even when no target or method is set, so directional repeats stay
    /// throttled in vector modes. The direction goes along as the message argument.
    /// </summary>
    private void CallVectorMethod(Vector2 vec)
    {
        successionChecker = 0;
        if (VectorActionTarget != null && vectorActionMethodName != "")
        {
            VectorActionTarget.SendMessage(vectorActionMethodName, vec);
        }
    }
    /// <summary>
    /// Sends the enter message with no argument and restarts the 0.2 s throttle.
    /// </summary>
    private void CallVectorEnterMethod()
    {
        successionChecker = 0;
        if (VectorActionTarget != null && vectorEnterMethodName != "")
        {
            VectorActionTarget.SendMessage(vectorEnterMethodName);
        }
    }
    /// <summary>
    /// Makes this controller take input. Clearing isEnterButtonExit means an enter key still held
    /// from the screen that opened it must be released first. A missing pointer is logged as an
    /// error except in vector mode. The pointer is only placed on the button by the next Update
    /// that gets past the throttle.
    /// </summary>
    public void Activate()
    {
        isActivate = true;
        isEnterButtonExit = false;
        //すべてすぐ入力判定するためリセットしておく
        if (resetOnActivate)
        {
            currentIndex = 0;
            currentListIndex = 0;
        }

        successionChecker = 0;
        if (pointer != null)
        {
            pointer.SetActive(true);
        }
        else if (choiceMode != mode.vector)
        {
            Debug.LogError("choiceController 選択用のポインターがないぞ");
        }

        CursolConductor.Instance.activate(this);

        //ボタンの上に置かれていた場合
        if (choiceMode != mode.vector && buttonsList[currentListIndex].buttons[currentIndex].GetComponent<ChoiceReceptor>() != null)
        {
            //ボタンの上に置かれてたらすでに置かれてる感出す
            buttonsList[currentListIndex].buttons[currentIndex].GetComponent<ChoiceReceptor>().OnChoice();
        }
        successionChecker = 0;
    }

    /// <summary>
    /// Same as Activate, but starts at the given button (forceIndex) in the given column
    /// (forceIndexForList). Whether that button is active is not checked.
    /// </summary>
    public void Activate(int forceIndex,int forceIndexForList)
    {
        isActivate = true;
        isEnterButtonExit = false;
        //first index
        currentIndex = forceIndex;
        currentListIndex = forceIndexForList;
        successionChecker = 0;
        if (pointer != null)
        {
            pointer.SetActive(true);
        }
        else if (choiceMode != mode.vector)
        {
            Debug.LogError("choiceController 選択用のポインターがないぞ");
        }

        CursolConductor.Instance.activate(this);

        //ボタンの上に置かれていた場合
        if (choiceMode != mode.vector && buttonsList[currentListIndex].buttons[currentIndex].GetComponent<ChoiceReceptor>() != null)
        {
            //ボタンの上に置かれてたらすでに置かれてる感出す
            buttonsList[currentListIndex].buttons[currentIndex].GetComponent<ChoiceReceptor>().OnChoice();
        }
        successionChecker = 0;
    }
    /// <summary>
    /// Like the forced Activate, but it does not call CursolConductor.Instance.activate and it
    /// places the pointer at once. The timer starts at nextCheckTime instead of 0. For example, 0.2
    /// lets input through on the next frame, while -0.3 blocks it for about 0.5 s.
    /// </summary>
    public void Jump(int forceIndex,int forceIndexForList,float nextCheckTime)
    {
        
        isActivate = true;
        isEnterButtonExit = false;
        //first index
        currentIndex = forceIndex;
        currentListIndex = forceIndexForList;
        successionChecker = nextCheckTime;
        if(pointer != null)
        {
            pointer.SetActive(true);
        }
        else if(choiceMode != mode.vector)
        {
            Debug.LogError("choiceController 選択用のポインターがないぞ");
        }
        //ボタンの上に置かれていた場合
        if (choiceMode != mode.vector && buttonsList[currentListIndex].buttons[currentIndex].GetComponent<ChoiceReceptor>() != null)
        {
            //ボタンの上に置かれてたらすでに置かれてる感出す
            buttonsList[currentListIndex].buttons[currentIndex].GetComponent<ChoiceReceptor>().OnChoice();
        }

        if(pointer != null)
        {
            pointer.transform.position = buttonsList[currentListIndex].buttons[currentIndex].transform.position;
        }

        successionChecker = nextCheckTime;
    }
    //一致した場所をアクティブにする
    public void Activate(System.Func<GameObject,bool> callback)
    {
        // Scans every button, column by column, and keeps the last match because the loop never
        // breaks. Matches at column 0 row 2 and column 1 row 0 select column 1 row 0. With no
        // match the previous indices stay.
        isActivate = true;
        isEnterButtonExit = false;
        for (int i = 0; i < buttonsList.Count; i++)
        {
            for (int j = 0; j < buttonsList[i].buttons.Count; j++)
            {
                if (callback(buttonsList[i].buttons[j].gameObject))
                {
                    //最初に表示したいボタンを指定できるようになった
                    currentIndex = j;
                    currentListIndex = i;
                }
            }
        }
        successionChecker = 0;
        if (pointer != null)
        {
            pointer.SetActive(true);
        }
        else if (choiceMode != mode.vector)
        {
            Debug.LogError("choiceController 選択用のポインターがないぞ");
        }

        CursolConductor.Instance.activate(this);

        //ボタンの上に置かれていた場合
        if (choiceMode != mode.vector && buttonsList[currentListIndex].buttons[currentIndex].GetComponent<ChoiceReceptor>() != null)
        {
            //ボタンの上に置かれてたらすでに置かれてる感出す
            buttonsList[currentListIndex].buttons[currentIndex].GetComponent<ChoiceReceptor>().OnChoice();
        }
        successionChecker = 0;
    }
    /// <summary>
    /// Stops Update from handling input and hides the pointer. The indices are kept, so a later
    /// Activate without resetOnActivate resumes on the same button.
    /// </summary>
    public void Deactivate()
    {
        isActivate = false;
        if (pointer != null)
        {
            pointer.SetActive(false);
        }
    }

    //キーボードで右や左入力をしたら何個隣の選択肢リストに移動するか決める
    int askNextList(int vector)
    {
        // A positive vector returns the first column after currentListIndex that has an active
        // button, otherwise the first active column from the start. Zero or negative searches the
        // same way backwards. Example: columns 0–3 with only 0 and 2 active, current 2 and vector
        // +1 gives no later match, so the result is 0.
        int returnInput = -1;
        //右?下?に形成されているゲームオブジェクトを探索
        if (vector > 0)
        {
            
            for (int i = 0; i < buttonsList.Count; i++)
            {
                //一つでもアクティブなやつがあったら返すためのもの
                if (returnInput == -1 && checkListIsActive(buttonsList[i].buttons))
                {
                    returnInput = i;
                }
                //アクティブないこうまでの場所でアクティブな場所見つけたら返す
                if (i > currentListIndex && checkListIsActive(buttonsList[i].buttons))
                {
                    returnInput = i;
                    break;
                }
            }

        }
        else
        {
            //左or上　
            for (int i = buttonsList.Count - 1; i >= 0; i--)
            {
                //一つでもアクティブなやつがあったら返すためのもの
                if (returnInput == -1 && checkListIsActive(buttonsList[i].buttons))
                {
                    returnInput = i;
                }
                //アクティブないこうまでの場所でアクティブな場所見つけたら返す
                if (i < currentListIndex && checkListIsActive(buttonsList[i].buttons))
                {
                    returnInput = i;
                    break;
                }
            }
        }
        //どの選択肢もアクティブでなかったらターンする
        if(returnInput == -1)
        {
            // No column has an active button. The index stays where it is, and if the current
            // column is empty of active buttons too, the controller is cancelled.
            returnInput = currentListIndex;
            //どのボタンもアクティブでないならキャンセル判定
            if (!(checkListIsActive(buttonsList[currentListIndex].buttons)))
            {
                //選択肢表示の消去、自身の入力受付を終了させる
                Cansell();
            }
        }

        return returnInput; ;
    }
    //リストの中にひとつでもアクティブがあればtrueとる
    bool checkListIsActive(List<Button> buttons)
    {
        // Uses activeSelf, so a button whose parent is inactive still counts. An empty list
        // returns false.
        for(int i= 0; i < buttons.Count; i++)
        {
            if (buttons[i].gameObject.activeSelf)
            {
                return true;
            }
        }
        return false;
    }
    //縦に何個移動したら次にいくか
    int askNextButton(int vector)
    {
        // Picks the next active row in the current column. Positive searches downward after
        // currentIndex, negative searches upward before it, and both wrap to the first active row
        // found from the far end. Zero keeps the current row if it is active, otherwise it takes
        // the nearest active row above. Example: active rows 0 and 2, currentIndex 2, vector +1
        // gives no later row, so the result is 0.
        int returnInput = -1;
        
        //右?下?に形成されているゲームオブジェクトを探索
        if (vector > 0)
        {
            for (int i = 0; i < buttonsList[currentListIndex].buttons.Count; i++)
            {
                //一つでもアクティブなやつがあったら返すためのもの
                if (returnInput == -1 && buttonsList[currentListIndex].buttons[i].gameObject.activeSelf)
                {
                    returnInput = i;
                }
                //アクティブないこうまでの場所でアクティブな場所見つけたら返す
                if (i > currentIndex && buttonsList[currentListIndex].buttons[i].gameObject.activeSelf)
                {
                    returnInput = i;
                    break;
                }
            }
        }
        else if(vector < 0)
        {
            //左or上　
            for (int i = buttonsList[currentListIndex].buttons.Count - 1; i >= 0; i--)
            {
                //一つでもアクティブなやつがあったら返すためのもの
                if (returnInput == -1 && buttonsList[currentListIndex].buttons[i].gameObject.activeSelf)
                {
                    returnInput = i;
                }
                //アクティブないこうまでの場所でアクティブな場所見つけたら返す
                if (i < currentIndex && buttonsList[currentListIndex].buttons[i].gameObject.activeSelf)
                {
                    returnInput = i;
                    break;
                }
            }
        }
        else
        {
            //左or上　
            for (int i = buttonsList[currentListIndex].buttons.Count - 1; i >= 0; i--)
            {
                //一つでもアクティブなやつがあったら返すためのもの
                if (returnInput == -1 && buttonsList[currentListIndex].buttons[i].gameObject.activeSelf)
                {
                    returnInput = i;
                }
                //アクティブないこうまでの場所でアクティブな場所見つけたら返す
                if (i <= currentIndex && buttonsList[currentListIndex].buttons[i].gameObject.activeSelf)
                {
                    // The <= here (not <) is what lets vector 0 keep the current row when it is
                    // active.
                    returnInput = i;
                    break;
                }
            }
        }
        //どの選択肢もアクティブでなかったらターンする
        if (returnInput == -1)
        {
            // The column has no active button, so currentIndex stays unchanged.
            returnInput = currentIndex;
        }

        return returnInput; ;
    }

    private void OnDestroy()
    {
        // Unregisters from CursolConductor, matching the Regist call in Start.
        CursolConductor.Instance.Remove(this);
    }
}
