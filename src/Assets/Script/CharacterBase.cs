/*
 * Shared base behaviour for field characters driven by an Animator. On the first Update it
 * registers with GameScene and, for characters with isSave, loads or creates their saved params
 * and flags in PlayerData. Each frame Update runs the current updateAction delegate (turning,
 * walking or facing), fires a single delayed animator parameter change, and ticks the action and
 * invincibility timers. Animator callbacks reach Call_C and InnerCall_C as text commands such as
 * "toStructure(tag)". These commands set GoalPosition and the chaser, install an updateAction, or
 * write a 0/1 result into a named animator integer. Movement steps end by setting the animator
 * bool GoNext, and subclasses hook in through OnStart, OnUpdate, OnDie and the virtual talk and
 * command methods.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラクター共通条件
/// 主にはフィールド上を移動する人型キャラクターを想定
/// </summary>
public class CharacterBase : MonoBehaviour
{

    public string charaName; //Unity上の表示名
    public string characterID; //全シーン共通のキャラクター識別ID
    public string characterTag; //キャラクターのタグ
    /// <summary>
    /// Receives talk and dialog requests; showDialog and showNameInputDialog do nothing when it is
    /// null.
    /// </summary>
    public EventConductor conductor;//conductorへの参照


    /// <summary>
    /// Passed to the conductor with every talk call.
    /// </summary>
    [SerializeField]
    protected Transform talkPosition;


    /// <summary>
    /// Animator whose transform supplies the position and forward direction for every distance and
    /// angle check, and which receives the State, Face, GoNext, LookAt and command result
    /// parameters.
    /// </summary>
    [SerializeField]
    protected Animator targetAnimator;

    /// <summary>
    /// objectHide(n) and objectShow(n) index this list from 0.
    /// </summary>
    public List<GameObject> OnOffObjects;//イベント用オブジェクトのオンオフ用リスト

  


    /// <summary>
    /// Its transform is moved and reparented to mark goals, and its target is set to what is looked
    /// at, followed or headed for; during a chase Walk reads its localPosition as the goal each
    /// frame.
    /// </summary>
    public TargetChaser chaser;//追跡AIのポインタ 未発見の場合はNULL

    /// <summary>
    /// Bounds for StartRandomWalk: x and width span local x, y and height span local z.
    /// </summary>
    public Rect walkArea;//はいかい用エリア


    //NPCの状態
    protected System.Action updateAction;
    /// <summary>
    /// Set when a walk begins; AddDamage runs it once and clears it, so a hit stops the walk.
    /// EndWalk does not clear it.
    /// </summary>
    protected System.Action cancellAction;


    //汎用のエクセキューターは一つに制限する
    //Updateに言付けをする


    private ExcuteLater excuteLaterItem;


    /// <summary>
    /// Target point on the ground plane: x is local x and y is local z, in the space of this
    /// character's parent.
    /// </summary>
    protected Vector2 GoalPosition;



    /// <summary>
    /// When true, walking code leaves the State integer alone, and Walk stops instead of turning in
    /// place when the goal is off to the side and near.
    /// </summary>
    public bool lockState;//Animationをいじるかいじらないか
    /// <summary>
    /// String flags written by writeToCharacterFlags and RegistFlag and compared by
    /// readFromCharacterFlags; created in Start.
    /// </summary>
    public Dictionary<string, string> flagMap;
    /// <summary>
    /// Integer params such as love, fatigue and hate; created in Start, so RegistCharacterParam
    /// must not run before Start.
    /// </summary>
    public Dictionary<string, int> characterParam;








    /// <summary>
    /// True while Walk follows the chaser under a time limit; set by chasePlayer and toCharacter,
    /// cleared by EndWalk.
    /// </summary>
    protected bool isChase = false;
    /// <summary>
    /// Seconds left in a chase, counted down by Walk; once it is 0 or below the walk ends.
    /// </summary>
    protected float walkLimitTimer;


    /// <summary>
    /// Grows by deltaTime every frame; checkActionTimer compares against it and resetActionTimer
    /// zeroes it.
    /// </summary>
    protected float actionTimerForAnimator;


    /// <summary>
    /// Falls every frame with no floor; AddDamage ignores hits while it is above 0, so
    /// setInvincibleTime(2) gives two seconds.
    /// </summary>
    protected float invincibleTime;


    /// <summary>
    /// Arrival radius for Walk, 10 by default; pinpoint walks use a tenth of it.
    /// </summary>
    protected float walkMinDistance;


    /// <summary>
    /// Left foot marker and prefab; FootPrint uses the left pair for any side other than "R".
    /// </summary>
    [SerializeField]
    private Transform L_FootPrintPos;
    [SerializeField]
    private Transform R_FootPrintPos;
    [SerializeField]
    private GameObject L_FootPrintPrefab;
    [SerializeField]
    private GameObject R_FootPrintPrefab;

    [SerializeField]
    private GameObject L_FootPrintParticle;
    [SerializeField]
    private GameObject R_FootPrintParticle;


    /// <summary>
    /// Defers scene registration and save loading to the first Update; Start has run by then, so
    /// the dictionaries and name lists exist.
    /// </summary>
    private bool isFirstUpdate;

    /// <summary>
    /// Reduced by AddDamage; a value at or below 0 blocks further damage.
    /// </summary>
    public float HP;



    /// <summary>
    /// When true, persisted keys are loaded from and written to PlayerData.Instance.characters
    /// under characterID.
    /// </summary>
    public bool isSave;
    /// <summary>
    /// Param keys that are persisted; filled with love, fatigue and hate in Start.
    /// </summary>
    private List<string> saveParamNameList;
    /// <summary>
    /// Values given to persisted params when no saved record exists yet.
    /// </summary>
    private Dictionary<string, int> saveParamDefaultValues;

    /// <summary>
    /// Flag keys that are persisted; RegistFlag writes to the save only for keys found here.
    /// </summary>
    private List<string> saveFlagNameList;

    /// <summary>
    /// Set by startWalk(true); makes Walk snap onto the exact goal on arrival, and EndWalk clears
    /// it.
    /// </summary>
    private bool isPinPointWalk;


    // Start is called before the first frame update
    void Start()
    {


        // Created here so each instance starts empty; Update and the Regist methods index these
        // collections.
        flagMap = new Dictionary<string, string>();
        characterParam = new Dictionary<string, int>();
        excuteLaterItem = new ExcuteLater();
        isFirstUpdate = false;

        // Default arrival radius; setWalkMinDistance can replace it later.
        walkMinDistance = 10;


        saveParamNameList = new List<string>();
        saveParamDefaultValues = new Dictionary<string, int>();
        saveFlagNameList = new List<string>();


        // These three keys are the only params RegistCharacterParam copies into the save record.
        saveParamNameList.Add ("love");
        saveParamNameList.Add ("fatigue");
        saveParamNameList.Add ("hate");


        // A character with no record yet starts with love 0, fatigue 100 and hate 0.
        saveParamDefaultValues.Add("love", 0);
        saveParamDefaultValues.Add("fatigue", 100);
        saveParamDefaultValues.Add("hate", 0);



        // Runs after the defaults are in place, so subclasses can read or change them.
        OnStart();

    }
    //StartをオーバーライドできるようにしただけためのStart..
    protected virtual void OnStart() { }


    // Update is called once per frame
    void Update()
    {
        // Runs once, before the first updateAction: the character is added to GameScene and saved
        // data is merged in.
        if (!isFirstUpdate)
        {
            GameScene.instance.AddCharacter(this);



            //セーブ有効のキャラである場合の処理

            if (this.isSave)
            {
                //データがロード済みか
                if (PlayerData.Instance.IsLoaded)
                {
                    // Existing record: each saved param and flag is copied into the local maps
                    // with withoutSave true, so loading does not write straight back to
                    // PlayerData.
                    if (PlayerData.Instance.characters.ContainsKey(this.characterID))
                    {
                        //データがすでに用意されている場合
                        var targetData = PlayerData.Instance.characters[this.characterID];

                        for (int i = 0; i < saveParamNameList.Count; i++)
                        {
                            this.RegistCharacterParam(saveParamNameList[i], targetData.readFromParam(saveParamNameList[i]),true);
              
                        }

                        for (int i = 0; i < saveFlagNameList.Count; i++)
                        {
                            this.RegistFlag(saveFlagNameList[i], targetData.readFromFlags(saveFlagNameList[i]), true);
                        }

                    }else
                    {
                        //用意されていない場合、1から用意する
                        PlayerData.characterDataObject t_characterDataObject = new PlayerData.characterDataObject();
                        // The record's characterName holds characterID, the same key used for the
                        // characters map.
                        t_characterDataObject.characterName = this.characterID;


                        PlayerData.Instance.characters.Add(this.characterID, t_characterDataObject);


                        for (int i = 0; i < saveParamNameList.Count; i++)
                        {
                            // New record: defaults go in with withoutSave false, so
                            // RegistCharacterParam also stores them in the record just added.
                            this.RegistCharacterParam(saveParamNameList[i], saveParamDefaultValues[saveParamNameList[i]], false);

                        }

                        for (int i = 0; i < saveFlagNameList.Count; i++)
                        {
                            // Persisted flags start as the text "false".
                            this.RegistFlag(saveFlagNameList[i], "false", false);
                        }

                    }
                }
            }


            // Set even when isSave is false or the save is not loaded, so no later frame retries
            // the load.
            isFirstUpdate = true;
        }



        actionTimerForAnimator += Time.deltaTime;

        //updateActionを実行する
        if (updateAction != null)
        {
            // updateAction is the current behaviour and may replace itself, e.g. AjustAxcel swaps
            // itself for Walk once facing the goal.
            updateAction();
        }



        //対応するパラメータセットをする
        if (excuteLaterItem.isActive)
        {
            // Only one pending change exists; WaitForSecond replaces it, so a second call before
            // this reaches zero discards the first.
            excuteLaterItem.duration -= Time.deltaTime;

            if (excuteLaterItem.duration <= 0)
            {
                ExcuteLatorItemExcute(excuteLaterItem);
                // Clearing the field here stops the same change from firing again next frame.
                excuteLaterItem.isActive = false;
            }

        }



        invincibleTime -= Time.deltaTime;


        // Subclass per-frame work runs after the base behaviour and timers.
        OnUpdate();
    }




    //パラメータ参照用クラス
    public struct ExcuteLater
    {
        /// <summary>
        /// Seconds to wait, counted down in Update.
        /// </summary>
        public float duration;
        public string paramName;
        /// <summary>
        /// Text value, parsed according to paramType.
        /// </summary>
        public string param;
        /// <summary>
        /// 0 sets a bool, 1 an int and 2 a float on targetAnimator; any other value sets nothing.
        /// </summary>
        public int paramType;
        /// <summary>
        /// Update counts down and fires only while this is true.
        /// </summary>
        public bool isActive;
    }


    //Updateをオーバーライドできるようにしただけのやつ
    protected virtual void OnUpdate() { }





    void ExcuteLatorItemExcute(ExcuteLater item)
    {

        //boolに値を代入
        if (item.paramType == 0)
        {
            // Only true, True, TRUE and 1 give true; any other text gives false.
            bool t_bool = (item.param == "true" || item.param == "True" || item.param == "TRUE" || item.param == "1") ? true : false;
            targetAnimator.SetBool(item.paramName, t_bool);
        }


        //intに値を代入
        if (item.paramType == 1)
        {
            // int.Parse throws on text that is not a whole number, such as "1.5".
            targetAnimator.SetInteger(item.paramName, int.Parse(item.param));
        }


        if (item.paramType == 2)
        {
            targetAnimator.SetFloat(item.paramName, float.Parse(item.param));
        }

        //実効状態を削除
        item.isActive = false;
    }









    //会話開始
        public virtual void talk(int id , float time, bool isDrive = true , bool isForceAuto = false)
    {
        // The conductor shows the line; the lookup below only drives this character's face and
        // lips.
        conductor.talk(id, time, talkPosition, isDrive , isForceAuto);


        // The id must exist in scenarioTextMaster, or the lookup throws.
        MasterData.ScenarioTextMasterData item = MasterData.instance.scenarioTextMaster[id];

        // Only when the line's speaker matches this character's converted charaName does it
        // lip-sync and set Face to the line's emotion; other speakers' lines leave this face as it
        // was.
        if (item.characterName == MasterData.instance.CharacterNameCombert(charaName))
        {
            if (GetComponent<IdleControl>() != null)
            {
                GetComponent<IdleControl>().setLipsyncString(item.text ,  time);
            }
  
            targetAnimator.SetInteger("Face", item.emotion);
        }


    }




    //現在の会話を終了する
    public virtual void EndTalk()
    {
        // Returns Face to 0, undoing the emotion set by talk.
        targetAnimator.SetInteger("Face", 0);
    }



    //ダイアログを表示する
    public virtual void showDialog(string dialogMessage, Dictionary<string, string> buttonArgs)
    {
        // With no conductor the request is dropped silently.
        if (conductor != null)
        {
            conductor.showDialog(dialogMessage, buttonArgs);
        }
    }

    public virtual void showNameInputDialog(string dialogMessage)
    {
        if (conductor != null)
        {
            conductor.showNameInputDialog(dialogMessage);
        }
    }





    //イベントボタンをクリックしたときの動作
    public virtual void OnTaklEventButtonClick() { }



    //トークのキャンセルが宣言されたとき
    public virtual void TalkRejected() { }

    //トークをキャンセルするとき
    public virtual void TalkCancelled() { }






    /// <summary>
    /// Splits on '$' and runs each part in order with the same result parameter, e.g.
    /// "resetActionTimer()$checkActionTimer(3)" zeroes the timer, then writes 0 to intParamName
    /// because 0 is not above 3.
    /// </summary>
    public void Call_C(string str,string intParamName)
    {
        string[] t_split = str.Split('$');
        for (int i = 0; i < t_split.Length; i++)
        {
            InnerCall_C(t_split[i], intParamName);
        }
    }




    //コールバック
    //idleschanges呼び出し 
    public virtual void InnerCall_C(string str ,string intParamName)
    {


        // Commands are found with Contains and every block below is its own if, so each part is
        // tested against all commands in this order; query commands write 1 or 0 into the animator
        // integer named intParamName.
        if (str.Contains("isNearPlayer("))
        {
            string[] args = ArgsParser(str);

            // Distance is measured on the world x/z plane, ignoring height; isNearPlayer(5) with
            // the player 3 units away writes 1.
            Vector2 selfPos = new Vector2(targetAnimator.transform.position.x, targetAnimator.transform.position.z);
            Vector3 playerPos = GameScene.instance.player.transform.position;
            Vector2 PlayerPos = new Vector2(playerPos.x, playerPos.z);
            if (Vector2.Distance(selfPos, PlayerPos) < float.Parse(args[0]))
            {
                targetAnimator.SetInteger(intParamName, 1);
            }
            else
            {
                targetAnimator.SetInteger(intParamName, 0);
            }
        }



   
        if (str.Contains("faceToPlayer("))
        {
            var player = GameScene.instance.player;
            // Moving the chaser to the player and reparenting it (world position kept) turns its
            // localPosition into the same space as GoalPosition.
            chaser.transform.position = player.transform.position;
            chaser.transform.SetParent(this.transform.parent);


            Vector3 pos = chaser.transform.localPosition;
            Vector2 goal = new Vector2(pos.x, pos.z);

            SetGoal(goal);

            // FaceToTarget turns until within 1 degree, then sets GoNext and clears itself.
            this.updateAction = () =>
            {
                FaceToTarget();
            };
        }


        if (str.Contains("LookPlayer("))
        {
            // Only aims the chaser at the main camera and sets LookAt; updateAction is not
            // changed.
            chaser.target = GameScene.instance.mainCamera.transform;
            targetAnimator.SetBool("LookAt", true);
        }
        if (str.Contains("LookPlayerEnd("))
        {
            chaser.target = null;
            targetAnimator.SetBool("LookAt", false);
        }


        //タグを指定して目的地とする()
        if (str.Contains("toStructure("))
        {
            // args[0] is a structure tag; the nearest structure with it is chosen.
            string[] args = ArgsParser(str);
            var b = SarchTaggedStructure(args[0]);
            if (b == null)
            {
                // With no match, GoNext is set at once so the animator is not left waiting, and
                // the return skips every later command in this part.
                targetAnimator.SetBool("GoNext", true);
                return;
            }


            //探知機にターゲットをセット
            chaser.target = b.transform;
            chaser.transform.position = b.transform.position;
            chaser.transform.SetParent(this.transform.parent);
            Vector3 position = chaser.transform.localPosition;
            // Sets the goal and only turns to face it; no walk starts here.
            GoalPosition = new Vector2(position.x, position.z);


            this.updateAction = () =>
            {
                FaceToTarget();
            };
        }



        //タグを指定して目的地とする()
        if (str.Contains("forceAdjustStructure("))
        {
            string[] args = ArgsParser(str);
            var b = SarchTaggedStructure(args[0]);
            if (b == null)
            {
                // Unlike toStructure, a missing structure returns without setting GoNext.
                return;
            }


            //探知機にターゲットをセット
            chaser.target = b.transform;
            chaser.transform.position = b.transform.position;
            chaser.transform.SetParent(this.transform.parent);
            Vector3 position = chaser.transform.localPosition;
            GoalPosition = new Vector2(position.x, position.z);



            //強制セット
            transform.localPosition = new Vector3(GoalPosition.x, transform.localPosition.y, GoalPosition.y);

        }




            //タグを指定してそのオブジェクトのアニメーションのパラメータを変更する
            if (str.Contains("paramChangeToStructure("))
        {

            // Arguments are tag, animator integer name and value, e.g.
            // paramChangeToStructure(door,Open,1) sets Open to 1 on the nearest door structure's
            // own Animator; a missing structure or Animator does nothing.
            string[] args = ArgsParser(str);
            var structure = SarchTaggedStructure(args[0]);
            if (structure)
            {
                var animator = structure.GetComponent<Animator>();
                if (animator)
                {
                    animator.SetInteger(args[1], int.Parse(args[2]));
                }
            }

        }



        //キャラクターを指定して目的地とする
        if (str.Contains("toCharacter("))
        {
            string[] args = ArgsParser(str);
            var b = SarchTaggedCharacter(args[0]);
            if (b == null)
            {
                targetAnimator.SetBool("GoNext", true);
                return;
            }


            //探知機にターゲットをセット
            chaser.target = b.transform;
            chaser.transform.position = b.transform.position;
            chaser.transform.SetParent(this.transform.parent);


            Vector3 position = chaser.transform.localPosition;
            GoalPosition = new Vector2(position.x, position.z);

            // isChase makes a later Walk follow the chaser, limited by whatever walkLimitTimer
            // holds; here only the turn is installed.
            isChase = true;


            this.updateAction = () =>
            {
                FaceToTarget();
            };
        }

        if (str.Contains("objectHide("))
        {
            string[] args = ArgsParser(str);
            // Index into OnOffObjects from 0; an index outside the list throws.
            int id = int.Parse(args[0]);
            OnOffObjects[id].SetActive(false);

        }
        if (str.Contains("objectShow("))
        {
            string[] args = ArgsParser(str);
            int id = int.Parse(args[0]);
            OnOffObjects[id].SetActive(true);

        }


        if (str.Contains("startWalk("))
        {
            string[] args = ArgsParser(str);
            // startWalk() yields one empty argument, so pinpoint stays off; only startWalk(true)
            // turns it on.
            if (args.Length > 0)
            {
                if (args[0] == "true")
                {
                    isPinPointWalk = true;
                }
            }


            // Walks toward the GoalPosition left by an earlier command.
            StartWalk();
        }

        if (str.Contains("walkQuit("))
        {
            EndWalk();
        }


        //設定された時間追跡し、時間がくると自動で追跡を解除する
        if (str.Contains("chasePlayer("))
        {
            string[] t_args = ArgsParser(str);

            // chasePlayer(5) keeps Walk following for about five seconds before it calls EndWalk.
            walkLimitTimer = float.Parse(t_args[0]);


            // The chaser's position is not set here; Walk copies its localPosition into
            // GoalPosition every frame.
            chaser.target = GameScene.instance.player.transform;
            chaser.transform.SetParent(this.transform.parent);


            isChase = true;
            StartWalk();
        }


        //シーンを変更する
        if (str.Contains("sceneChange("))
        {
            var args = ArgsParser(str);


            // sceneChange(3,false) passes false; a missing or any other second argument passes
            // true.
            if (args.Length > 1)
            {
                if (args[1] == "false")
                {
                    SceneRoot.Instance.SceneChange(int.Parse(args[0]), false);
                }
                else
                {
                    SceneRoot.Instance.SceneChange(int.Parse(args[0]), true);
                }
            }
            else
            {
                SceneRoot.Instance.SceneChange(int.Parse(args[0]), true);
            }

        }




        //キャラフラグを読み込む
        //一致するデータがあるかどうかを確認し、一致データがあるかどうかでanimatonのパラメータを変更する
        if (str.Contains("readFromCharacterFlags("))
        {
            string[] args = ArgsParser(str);

            // A missing flag writes 0; values compare as exact strings, so "True" does not match
            // "true".
            if (flagMap.ContainsKey(args[0]))
            {
                if (flagMap[args[0]] == args[1])
                {
                    targetAnimator.SetInteger(intParamName, 1);
                }else
                {
                    targetAnimator.SetInteger(intParamName, 0);
                }
            }else
            {
                targetAnimator.SetInteger(intParamName, 0);
            }

        }


        //キャラフラグを書き込む
        if (str.Contains("writeToCharacterFlags("))
        {
            string[] args = ArgsParser(str);
            // Saving is allowed here, so persisted flag keys reach PlayerData.
            RegistFlag(args[0], args[1] ,false);
        }



        //フラグを読み込む
        if (str.Contains("readFromFlags("))
        {
            string[] args = ArgsParser(str);
            // args[0] is a numeric index into the global PlayerData flags, not a character flag.
            targetAnimator.SetInteger(intParamName, PlayerData.Instance.ReadFromFlags(int.Parse(args[0])) ? 1 : 0); 
        }




        //フラグを書き込む 
        if (str.Contains("writeToFlags("))
        {
            string[] args = ArgsParser(str);
            // Same truth rule as delayed bool changes: true, TRUE, True or 1.
            bool isTrue = (args[1] == "true" || args[1] == "TRUE" || args[1] == "1" || args[1] == "True");
            PlayerData.Instance.WriteToFlags(int.Parse(args[0]), isTrue);
        }


        //プレイヤーに対して一時的に無敵を与える
        if (str.Contains("addImmortalToPlayer("))
        {
            // Immortal is set on every call; canRespawn changes only when an argument is present,
            // and addImmortalToPlayer() yields an empty argument, which sets it false.
            GameScene.instance.player.immortal = true;


            string[] args = ArgsParser(str);
            if (args.Length > 0)
            {
                bool t_isStay = (args[0] == "true" || args[0] == "TRUE" || args[0] == "True" || args[0] == "1");
                GameScene.instance.player.canRespawn = t_isStay;
            }

        }




        //アニメーションのタイマーを参照する
        if (str.Contains("checkActionTimer("))
        {
            string[] args = ArgsParser(str);

            // Strictly greater: with the timer at exactly 3, checkActionTimer(3) writes 0.
            if (actionTimerForAnimator > float.Parse(args[0]))
            {
                targetAnimator.SetInteger(intParamName, 1);
            }else
            {
                targetAnimator.SetInteger(intParamName, 0);
            }
        }

        //アニメーションのタイマーをリセットする
        if (str.Contains("resetActionTimer("))
        {
            actionTimerForAnimator = 0;
        }


        if (str.Contains("startPlayerDieGaze("))
        {
            string[] args = ArgsParser(str);

            // A child object polls the player's HP; once it is 0 or below, the captured
            // intParamName gets 1 and the object destroys itself.
            GameObject t_gazeObj = new GameObject("PlayerDieGaze");
            t_gazeObj.transform.SetParent(transform);

            var t_animatorParamAsync = t_gazeObj.AddComponent<AnimationParamAsynchronousProcess>();
            t_animatorParamAsync.updateAction = () =>
            {
                var player = GameScene.instance.player;

                if (player.HP <= 0)
                {
                    targetAnimator.SetInteger(intParamName, 1);
                    GameObject.Destroy(t_gazeObj);
                }
            };
        }




        //プレイヤーに前側に存在するのと問い合わせる アニメーションのパラメータをセットする
        if (str.Contains("isPlayerFront("))
        {
            var args = ArgsParser(str);

            var selfPos = new Vector2(targetAnimator.transform.position.x, targetAnimator.transform.position.z);
            var selfDir = new Vector2(targetAnimator.transform.forward.x, targetAnimator.transform.forward.z);
            var playerPos = GameScene.instance.player.transform.position;
            Vector2 toPlayerVec = (new Vector2(playerPos.x, playerPos.z) - selfPos);



            // A dot product of 0 or more counts as in front, so a player exactly to the side gives
            // 1.
            if (Vector2.Dot(selfDir, toPlayerVec) >= 0)
            {
                targetAnimator.SetInteger(intParamName, 1);
            }
            else
            {
                targetAnimator.SetInteger(intParamName, 0);
            }

        }


        //プレイヤーが右手側に存在するかと問い合わせる アニメーションのパラメータをセットする
        if (str.Contains("isPlayerRight("))
        {
            var args = ArgsParser(str);

            var selfPos = new Vector2(targetAnimator.transform.position.x, targetAnimator.transform.position.z);
            var selfDir = new Vector2(targetAnimator.transform.forward.x, targetAnimator.transform.forward.z);
            var playerPos = GameScene.instance.player.transform.position;
            Vector2 toPlayerVec = (new Vector2(playerPos.x, playerPos.z) - selfPos);

            //外積を求める
            var p = selfDir.x * toPlayerVec.y - (selfDir.y * toPlayerVec.x);


            // With forward (0,1) and the player at (1,0) relative, p = 0*0 - 1*1 = -1, so a player
            // on the right gives 1; directly ahead or behind gives 0.
            if (p < 0)
            {
                targetAnimator.SetInteger(intParamName, 1);
            }
            else
            {
                targetAnimator.SetInteger(intParamName, 0);
            }




        }



        //無敵時間を設定する
        if (str.Contains("setInvincibleTime("))
        {
            string[] args = ArgsParser(str);


            invincibleTime = float.Parse(args[0]);
        }

        //歩行用最小距離を設定する
        if (str.Contains("setWalkMinDistance("))
        {
            string[] args = ArgsParser(str);
            // Changes only arrival checks made after this call.
            walkMinDistance = float.Parse(args[0]);
        }


        //プレイヤーの速度を設定する
        if (str.Contains("setPlayerSpeed("))
        {
            string[] t_args = ArgsParser(str);

            float speed = float.Parse(t_args[0]);
            GameScene.instance.player.moveSpeed = speed;
        }

        //プレイヤーのジャンプ力を設定する
        if (str.Contains("setPlayerJumpPower("))
        {
            string[] t_args = ArgsParser(str);

            float speed = float.Parse(t_args[0]);
            GameScene.instance.player.jumpPower = speed;
        }



        //プレイヤーのサイズを指定する
        if (str.Contains("setPlayerScale("))
        {
            string[] t_args = ArgsParser(str);
            float size = float.Parse(t_args[0]);
            float time = float.Parse(t_args[1]);
            // Scales uniformly to size over time seconds, e.g. setPlayerScale(2,0.5) doubles the
            // local scale in half a second.
            iTween.ScaleTo(GameScene.instance.player.gameObject, iTween.Hash("x", size, "y", size, "z", size, "time", time, "isLocal", true));
        }



        //カメラの描画距離を指定する
        if (str.Contains("setCameraDistance("))
        {
            string[] t_args = ArgsParser(str);
            var player = GameScene.instance.player;
            player.mainCamera.farClipPlane = float.Parse(t_args[0]);
        }



        //時間に問い合わせを行う
        if (str.Contains("isBetweenTime("))
        {
            string[] t_args = ArgsParser(str);

            var t_gameScene = GameScene.instance;

            float t_dayTime = t_gameScene.dayTime;

            // Both bounds are exclusive: isBetweenTime(6,18) writes 0 when dayTime is exactly 6.
            if (t_dayTime > float.Parse(t_args[0]) && t_dayTime < float.Parse(t_args[1]))
            {
                targetAnimator.SetInteger(intParamName, 1);
            }else
            {
                targetAnimator.SetInteger(intParamName, 0);
            }

        }


        //日付に問い合わせを行う
        if (str.Contains("isDayTimeType("))
        {
            string[] t_args = ArgsParser(str);

            var t_gameScene = GameScene.instance;

            GameScene.dayTimeType t_time = t_gameScene.AskDateTimeType();

            bool t_isCorrect = false;
            // Any listed argument may match, with 0 morning, 1 noon, 2 evening and 3 night;
            // isDayTimeType(2,3) writes 1 in the evening or at night.
            for (int i = 0; i < t_args.Length; i++)
            {
                int t_timeType = int.Parse(t_args[i]);

                if (t_time == GameScene.dayTimeType.morning && t_timeType == 0)
                {
                    t_isCorrect = true;
                    break;
                }
                if (t_time == GameScene.dayTimeType.noon && t_timeType == 1)
                {
                    t_isCorrect = true;
                    break;
                }
                if (t_time == GameScene.dayTimeType.evening && t_timeType == 2)
                {
                    t_isCorrect = true;
                    break;
                }
                if (t_time == GameScene.dayTimeType.night && t_timeType == 3)
                {
                    t_isCorrect = true;
                    break;
                }

            }


            if (t_isCorrect)
            {
                targetAnimator.SetInteger(intParamName, 1);
            }else
            {
                targetAnimator.SetInteger(intParamName, 0);

            }
        }


        if (str.Contains("readFromCharacterParam("))
        {
            string[] t_args = ArgsParser(str);

            // A missing key writes 0 and is not created.
            if (!this.characterParam.ContainsKey(t_args[0]))
            {
                targetAnimator.SetInteger(intParamName, 0);
            }
            else
            {
                targetAnimator.SetInteger(intParamName, this.characterParam[t_args[0]]);
            }
            Debug.Log(t_args[0]  + ":" + (this.characterParam.ContainsKey(t_args[0]) ? this.characterParam[t_args[0]] : 0).ToString());
        }


        if (str.Contains("witeToCharacterParam("))
        {
            string[] t_args = ArgsParser(str);

            // Overwrites the value; RegistCharacterParam also saves it if the key is persisted.
            this.RegistCharacterParam(t_args[0] ,int.Parse(t_args[1]) ,false);
            Debug.Log(t_args[0] + ":" + this.characterParam[t_args[0]].ToString());
        }

        if (str.Contains("decFromCharacterParam("))
        {
            string[] t_args = ArgsParser(str);

            // A missing key counts as 0: decFromCharacterParam(love,5) on an absent love stores
            // -5.
            if (!this.characterParam.ContainsKey(t_args[0]))
            {
                this.RegistCharacterParam(t_args[0], 0 - int.Parse(t_args[1]) , false);
            }
            else
            {
                this.RegistCharacterParam(t_args[0], this.characterParam[t_args[0]] - int.Parse(t_args[1]) , false);
            }
            Debug.Log(t_args[0] + ":" + this.characterParam[t_args[0]].ToString());
            
            
        }

        if (str.Contains("addToCharacterParam("))
        {
            string[] t_args = ArgsParser(str);

            if (!this.characterParam.ContainsKey(t_args[0]))
            {
                // A missing key counts as 0, so the added amount becomes the value.
                this.RegistCharacterParam(t_args[0], int.Parse(t_args[1]), false);
            }
            else
            {
                this.RegistCharacterParam(t_args[0], this.characterParam[t_args[0]] + int.Parse(t_args[1]), false);
            }
            Debug.Log(t_args[0] + ":" + this.characterParam[t_args[0]].ToString());
        }



        if (str.Contains("isTryal("))
        {
            // Writes 1 when SceneRoot reports isTryal, otherwise 0.
            if (SceneRoot.Instance.isTryal)
            {
                targetAnimator.SetInteger(intParamName, 1);
            }else
            {
                targetAnimator.SetInteger(intParamName, 0);
            }

        }




        if (str.Contains("vrLock(") )
        {
            // vrLock and vrUnlock only flip the player's isLockVR flag.
            GameScene.instance.player.isLockVR = true;
        }
        if (str.Contains("vrUnlock("))
        {
            GameScene.instance.player.isLockVR = false;
        }


    }






    //文字列を解析して()の中の引数配列を返す
    protected string[] ArgsParser(string strValue)
    {
        // "toStructure(door)" loses ")" to give "toStructure(door", the text after the first "("
        // is "door", and splitting on commas gives ["door"]; text with no "(" returns null, so
        // commands that index the result need parentheses.
        if (strValue.Contains("("))
        {
            strValue = strValue.Replace(")", "");
            var value = strValue.Split('(')[1];
            return value.Split(',');
        }
        return null;
    }








   


    /// <summary>
    /// 徘徊行動１　目的地メインの移動です。
    /// </summary>
    public virtual void StartRandomWalk()
    {

        // Float Random.Range includes both ends; the point is used as a local x/z goal.
        float x = Random.Range(walkArea.x, walkArea.x + walkArea.width );
        float y = Random.Range(walkArea.y, walkArea.y + walkArea.height );
        SetGoal(new Vector2(x,y));


        Vector2 start = new Vector2(targetAnimator.transform.localPosition.x, targetAnimator.transform.localPosition.z);

        float distance = Vector2.Distance(GoalPosition, start);

        // A goal more than 80 degrees off the facing, or closer than 100 units, is first turned to
        // in place; AjustAxcel then hands over to Walk.
        if (GetBetweenAngle(targetAnimator.transform, GoalPosition) > 80 || distance < 100.0f)
        {
            updateAction = () =>
            {
                AjustAxcel();
            };
        }
        else
        {
            // cancellAction is set on this branch; on the other branch AjustAxcel sets it when it
            // switches to Walk.
            updateAction = () =>
            {
                Walk();
            };


            //歩行キャンセル用アクションをセット
            cancellAction = () =>
            {
                EndWalk();
            };

        }
    }


    //徘徊行動２　指定の座標に向かって移動するタイプ
    public void StartWalk()
    {

        // Same choice as StartRandomWalk, using the GoalPosition set beforehand.
        Vector2 start = new Vector2(targetAnimator.transform.localPosition.x, targetAnimator.transform.localPosition.z);

        float distance = Vector2.Distance(GoalPosition, start);

        if (GetBetweenAngle(targetAnimator.transform, GoalPosition) > 80 || distance < 100.0f)
        {
            updateAction = () =>
            {
                AjustAxcel();
            };
        }
        else
        {
            updateAction = () =>
            {
                Walk();
            };


            //歩行キャンセル用アクションをセット
            cancellAction = () =>
            {
                EndWalk();
            };
        }
    }


    /// 重かったら加速をリセットする動作を追加
    public void AjustAxcel()
    {
        // Turns at up to 60 degrees per second with State 2 until within 1 degree, then switches
        // updateAction to Walk.
        if (Mathf.Abs(GetBetweenAngle(targetAnimator.transform, GoalPosition)) > 1)
        {
            if (!lockState)
            {
                targetAnimator.SetInteger("State", 2);
            }
            FaceToTarget(60);
        }
        else
        {
            updateAction = () =>
            {
                Walk();
            };


            //歩行キャンセル用アクションをセット
            cancellAction = () =>
            {
                EndWalk();
            };
        }
    }



    //目的地に向かって回転を行う
    public void FaceToTarget()
    {

        // Stops at 1 degree; the end sets GoNext and clears updateAction so the next animator step
        // can begin.
        if (Mathf.Abs(GetBetweenAngle(targetAnimator.transform, this.GoalPosition)) > 1)
        {
            if (!lockState)
            {
                targetAnimator.SetInteger("State", 2);
            }
            FaceToTarget(60);
        }
        else
        {
            targetAnimator.SetBool("GoNext", true);
            Debug.Log("faceToTarget end");
            updateAction = null;
        }
    }

    //追跡用メイン動作
    public virtual void Walk()
    {

        //追跡状態の場合は時間切れになるまで追跡を続ける
        if (isChase)
        {
            // Only chases count down; other walks have no time limit.
            if (walkLimitTimer > 0)
            {
                walkLimitTimer -= Time.deltaTime;
            }
            else
            {
                //時間切れであるので歩行状態を解除する
                EndWalk();
                return;
            }


            // The goal is re-read every frame so it follows a moving target.
            Vector3 Chasorpos = this.chaser.transform.localPosition;
            this.GoalPosition = new Vector2(Chasorpos.x, Chasorpos.z);
        }



        //ターゲットを見えるようになるまで回転する
        Vector2 start = new Vector2(targetAnimator.transform.localPosition.x, targetAnimator.transform.localPosition.z);

        float distance = Vector2.Distance(GoalPosition, start);

        // A goal more than 45 degrees off and under 100 units away: unlocked characters go back to
        // turning in place, locked ones stop here.
        if (GetBetweenAngle(targetAnimator.transform, GoalPosition) > 45 && distance < 100.0f)
        {
            if (!lockState)
            {
                //加速をリセットするアクションを追加
                updateAction = () =>
                {
                    AjustAxcel();
                };
            }
            else
            {
                //ピンポイント移動の場合ここで強制移動処理をする
                if (isPinPointWalk)
                {
                    transform.localPosition = new Vector3(GoalPosition.x, transform.localPosition.y, GoalPosition.y);
                    isPinPointWalk = false;
                }


                EndWalk();
                return;
            }
        }


        //ターゲットが見えたら、現在歩きにつき歩き動作をセットする
        if (!lockState)
        {
            // State 1 marks walking; the turn below is capped at 10 degrees per second, against 60
            // when turning in place. This method rotates only and sets no position except the
            // pinpoint snap.
            targetAnimator.SetInteger("State", 1);
        }

        //目的地に回転する


        FaceToTarget(10);



        //指定距離まで移動した場合動作を終了する


        //ピンポイント移動用処理　walkMinDistanceの値を無視して移動できる
        if (distance <= walkMinDistance && !isPinPointWalk || distance <= walkMinDistance / 10)
        {

            //ピンポイント移動の場合ここで強制移動処理をする
            if (isPinPointWalk)
            {
                // Reached when a normal walk is within walkMinDistance (10 units by default) or
                // any walk is within a tenth of it (1 unit); a pinpoint walk then snaps onto the
                // goal, keeping its height.
                transform.localPosition = new Vector3(GoalPosition.x, transform.localPosition.y, GoalPosition.y);
                isPinPointWalk = false;
            }


            EndWalk();
        }



    }




    //歩行状態を解除する　IsEndをTrueにする
    public void EndWalk()
    {
        if (!lockState)
        {
            // State 0 marks standing.
            targetAnimator.SetInteger("State", 0);
        }
        isChase = false;

        Debug.Log("walk end");
        // GoNext tells the animator the step is over; it is set on every end, time-outs included.
        targetAnimator.SetBool("GoNext", true);

        // Clearing updateAction stops Walk or AjustAxcel from running next frame.
        updateAction = null;

        //ピンポイント移動用のフラグをオフにする
        this.isPinPointWalk = false;
    }





    //タグを指定して対象のオブジェクトを検索する
    protected virtual StructureBase SarchTaggedStructure(string strtag)
    {
        var t_structures = GameScene.instance.AskStructureWithTag(strtag);

        // Starting distance; a structure farther than this is never picked.
        float tt_far = 999999.0f;
        StructureBase structureBase = null;
        for (int i = 0; i < t_structures.Count; i++)
        {
            float t_far = Vector3.Distance(this.transform.position, t_structures[i].transform.position);

            // With >=, the later of equally near structures wins; an empty list returns null.
            if (tt_far >= t_far)
            {
                structureBase = t_structures[i];
                tt_far = t_far;
            }
        }
        return structureBase;
    }




    //キャラクタータグを指定して対象を検索する
    protected virtual CharacterBase SarchTaggedCharacter(string strtag)
    {
        var t_chars = GameScene.instance.AskCharacterWithTag(strtag);

        float tt_far = 999999.0f;
        CharacterBase t_base = null;

        for (int i = 0; i < t_chars.Count; i++)
        {
            float t_far = Vector3.Distance(this.transform.position, t_chars[i].transform.position);

            // Same nearest search as for structures: ties go to the later entry, and an empty list
            // returns null.
            if (tt_far >= t_far)
            {
                t_base = t_chars[i];
                tt_far = t_far;
            }
        }
        return t_base;
    }






    //キャラクターにダメージを与える関数
    public virtual void AddDamage(float damage, Vector3 impact)
    {
        // Dead or invincible characters ignore the hit entirely, so no cancel runs.
        if (HP <= 0 || invincibleTime > 0)
        {
            return;
        }



        //もし他の動作実行中の場合はキャンセル動作を行う
        if (cancellAction != null)
        {
            // Run and cleared before HP changes, so a walk in progress ends on the hit.
            cancellAction();
            cancellAction = null;
        }


        Debug.Log(damage.ToString() + "damage");
        HP -= damage;

        // OnDie runs only on the hit that takes HP to 0 or below, since later hits return early.
        if (HP <= 0)
        {
            OnDie();
        }
    }



    //キャラクターが倒れたときの動作
    public virtual void OnDie() { }













    //ゴールをセッティングする close
    public void SetGoal(Vector2 goal)
    {
        GoalPosition = goal;
    }


    
    //くどいコードなのでまとめました
    public void WaitForSecond(ExcuteLater excuteLater)
    {
        // Replaces any pending change; it runs only if the caller set isActive true.
        excuteLaterItem = excuteLater;
    }



    //現在位置とゴールを比較する　角度差を返す
    protected float GetBetweenAngle(Transform start, Vector2 goal)
    {
        // Facing comes from forward and position from localPosition, both reduced to x/z.
        Vector2 forward = new Vector2(start.transform.forward.x, start.transform.forward.z); ;
        Vector2 to = new Vector2(goal.x - start.transform.localPosition.x, goal.y - start.transform.localPosition.z);


        // Unsigned, from 0 to 180 degrees, so it gives no side.
        return Vector2.Angle(forward, to);
    }





    //指定方向に回転する
    protected void FaceToTarget(float maxSpeed)
    {




        //誤差修正化済み
        Vector2 forward = new Vector2(targetAnimator.transform.forward.x, targetAnimator.transform.forward.z); ;
        Vector2 to = new Vector2(GoalPosition.x - targetAnimator.transform.localPosition.x, GoalPosition.y - targetAnimator.transform.localPosition.z);


        // The sign of the 2D cross picks the side: negative means the goal is on the right, so the
        // rotation about y is positive.
        float cross = forward.x * to.y - forward.y * to.x;

        float angle = Vector2.Angle(forward, to);


        // Caps the step at maxSpeed degrees per second: 60 with a 0.02 s frame allows 1.2 degrees,
        // and a smaller remaining angle is closed in one step.
        if (angle > maxSpeed * Time.deltaTime)
        {
            angle = maxSpeed * Time.deltaTime;
        }


        // Rays show only in the editor: red along forward, and blue (turning right) or green
        // (turning left) toward the goal.
        Debug.DrawRay(this.transform.position + new Vector3(0.0f, 1.0f, 0.0f), new Vector3(forward.x, 0.0f, forward.y) * 10.0f, Color.red);
        if (cross < 0)
        {
            Debug.DrawRay(this.transform.position + new Vector3(0.0f, 1.0f, 0.0f), new Vector3(to.x, 0.0f, to.y) * 10.0f, Color.blue);
            targetAnimator.transform.Rotate(new Vector3(0.0f, angle, 0.0f));
        }
        else
        {

            Debug.DrawRay(this.transform.position + new Vector3(0.0f, 1.0f, 0.0f), new Vector3(to.x, 0.0f, to.y) * 10.0f, Color.green);
            targetAnimator.transform.Rotate(new Vector3(0.0f, -angle, 0.0f));
        }
    }






















    //足跡を付ける動作
    public void FootPrint(string LOrR)
    {

        GameObject obj = L_FootPrintPrefab;
        Transform trans = L_FootPrintPos;

        // Only exactly "R" picks the right foot; anything else uses the left.
        if (LOrR == "R")
        {
            obj = R_FootPrintPrefab;
            trans = R_FootPrintPos;
        }



        GameObject t_footObj = GameObject.Instantiate(obj);

        t_footObj.transform.position = trans.position;
        t_footObj.transform.rotation = trans.rotation;
        // The print takes the foot marker's world position and rotation and this character's
        // localScale.
        t_footObj.transform.localScale = this.transform.localScale;


        // The prefab must carry a FootPrint component, which gets the foot marker and this
        // character's transform.
        var t_footPrint = t_footObj.GetComponent<FootPrint>();


        t_footPrint.targetTransform = trans;
        t_footPrint.charaPosition = this.transform;
    }



    //キャラクターパラメータを登録する
    public void RegistCharacterParam(string key, int value, bool withoutSave = false)
    {
        // Adds or overwrites, so a duplicate key keeps only the last value.
        if (this.characterParam.ContainsKey(key))
        {
            this.characterParam[key] = value;
        }
        else
        {
            this.characterParam.Add(key, value);
        }


        // Loading from the save passes true so values are not written straight back.
        if (withoutSave)
        {
            return;
        }


        if (this.isSave)//セーブをするキャラクターならセーブデータに記録する
        {
            if (PlayerData.Instance.IsLoaded)
            {

                // Only keys in saveParamNameList are written, to the record under characterID that
                // Update finds or creates on the first frame.
                for (int i = 0; i < saveParamNameList.Count; i++)
                {
                    if (key == saveParamNameList[i])
                    {
                        PlayerData.Instance.characters[characterID].writeToParams(key, value);
                    }
                }
            }
        }
    }

    //キャラクターのステータスフラグを追加する
    public void RegistFlag(string key, string value, bool withoutSave = false)
    {
        if (this.flagMap.ContainsKey(key))
        {
            this.flagMap[key] = value;
        }
        else
        {
            this.flagMap.Add(key, value);
        }


        // Same save rule as RegistCharacterParam, applied to flags.
        if (withoutSave)
        {
            return;
        }

        if (this.isSave)//セーブをするキャラクターならセーブデータに記録する
        {
            if (PlayerData.Instance.IsLoaded)
            {
                // Only keys in saveFlagNameList are written to the record under characterID.
                for (int i = 0; i <saveFlagNameList.Count; i++)
                {
                    if (key == saveFlagNameList[i])
                    {
                        PlayerData.Instance.characters[characterID].writeToFlags(key, value);
                    }
                }
            }
        }
    }



    //破棄されたら参照を削除する
    private void OnDestroy()
    {
        // Removes this character from GameScene's list, undoing the registration made on the first
        // Update.
        GameScene.instance.removeCharacter(this);
    }


}
