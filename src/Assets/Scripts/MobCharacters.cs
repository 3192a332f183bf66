/*
 * Drives a crowd character on top of CharacterBase, covering optional random looks, walking and
 * fleeing, scripted commands, mob talk and damage. Behaviour runs through the inherited
 * updateAction and cancellAction delegates, which Walk, run, StartRun, StartRandomWalk and the
 * command handler swap between one another, with EndWalk as the common way out. DangerSenceor or
 * panic supply dangerPoint, which StartRun turns into a flee goal. OnUpdate ends a running mob
 * talk when the player walks away and destroys the mob beyond despawnDistance.
 */
using UnityEngine;
using System.Collections.Generic;

public class MobCharacters : CharacterBase
{
    [SerializeField] protected MyCharacterController myCharacterController;
    /// <summary>
    /// Filled once by StartMobTalk from MasterData for this mob's mobID, knowledge and
    /// friendryLevel, then reused; keys are event numbers.
    /// </summary>
    Dictionary<int, MasterData.MobTextMasterData> characterTextMaster;
    int currentEventNum;
    float actionTimer;
    public GameObject goalObject;
    public GameObject hateTarget;
    [SerializeField] float moveSpeed;
    [SerializeField] float runRate;
    Vector3 dangerPoint;
    float walkRaycastTimer;
    [SerializeField] List<SkinnedMeshRenderer> hairs;
    [SerializeField] SkinnedMeshRenderer body;
    [SerializeField] int mobID;
    [SerializeField] string materialPath;
    [SerializeField] int hairColorCount;
    [SerializeField] int skinCount;
    [SerializeField] int meganeShapekeyNumber;
    [SerializeField] List<int> obakaColors;
    [SerializeField] List<int> kasikoiColors;
    [SerializeField] float nearDistance;
    [SerializeField] bool useScenarioTextmaster;

    int knowledge;
    int friendryLevel;

    bool isMobtalkExcute;
    /// <summary>
    /// mobID 0 marks a mob whose look is rolled at start. walkMinDistance is fixed at 1, and a
    /// runRate left at 0 in the inspector becomes 4, so running moves at four times moveSpeed.
    /// </summary>
    protected override void OnStart()
    {
        if (mobID == 0)
        {
            randomChange();
        }
        walkMinDistance = 1;
        if(runRate == 0)
        {
            runRate = 4.0f;
        }
    }

    void randomChange()
    {
        // Integer Random.Range excludes its upper bound, so each pick is 1-based: colour
        // 1..hairColorCount, skin 1..skinCount, hair 1..hairs.Count. Only the chosen hair mesh
        // stays active.
        int colornum = Random.Range(1, hairColorCount + 1);
        int skinnum = Random.Range(1, skinCount + 1);
        int hairnum = Random.Range(1, hairs.Count+1);
        for(int i = 0; i < hairs.Count; i++)
        {
            if(i + 1 == hairnum)
            {
                hairs[i].gameObject.SetActive(true);
            }
            else
            {
                hairs[i].gameObject.SetActive(false);
            }
        }
        // Material names are built from the picks; for example, hair 2 with colour 3 loads
        // materialPath + "hair2-3", and skin 1 loads materialPath + "skin1".
        Material hairMaterial= Resources.Load(materialPath + "hair" + hairnum.ToString() + "-" + colornum.ToString()) as Material;
        Debug.Log(materialPath + "hair" + hairnum.ToString() + "-" + colornum.ToString());
        Material bodyMaterial = Resources.Load(materialPath + "skin" +skinnum.ToString()) as Material;
        hairs[hairnum-1].material = hairMaterial;
        body.material = bodyMaterial;

        // A roll of 0..99 is shifted 20 down for colours in obakaColors and 20 up for those in
        // kasikoiColors. It is then banded into knowledge 1 (below 20), 2 (below 50), 3 (below 90)
        // or 4. For example, roll 45 with a kasikoiColors colour becomes 65 and gives knowledge 3.
        int knowledgeColor = Random.Range(0, 100);
        if (obakaColors.Contains(colornum))
        {
            knowledgeColor -= 20;
        }
        if (kasikoiColors.Contains(colornum))
        {
            knowledgeColor += 20;
        }
        if (knowledgeColor < 20)
        {
            knowledge = 1;
        }
        else if (knowledgeColor < 50)
        {
            knowledge = 2;
        }
        else if (knowledgeColor < 90)
        {
            knowledge = 3;
        }
        else
        {
            knowledge = 4;
        }
        // The chance of setting the blend shape at meganeShapekeyNumber is knowledge squared times
        // 4 percent: 4, 16, 36 or 64.
        if(Random.Range(0, 100) < knowledge * knowledge * 4)
        {
            body.SetBlendShapeWeight(meganeShapekeyNumber, 100);
        }
        // The upper bound is excluded, so friendryLevel is 1 to 4.
        friendryLevel = Random.Range(1, 5);
    }

    protected override void OnUpdate()
    {
        // isNearPlayer also refreshes the animator's IsNearPlayer flag, and it is evaluated first,
        // so that happens every frame whatever isMobtalkExcute holds.
        if(!isNearPlayer() && isMobtalkExcute)
        {
            conductor.TalkForceTurmination();
            isMobtalkExcute = false;
        }
        // MobSpawner only spawns while the player is closer than this same despawnDistance, so a
        // mob spawned at its spawner is not removed here at once.
        if ((GameScene.instance.player.transform.position - transform.position).magnitude > GameScene.instance.despawnDistance)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Called by DangerSenceor on each frame a strong DamageArea is found; it stores the area's
    /// position for StartRun and raises the animator's Danger flag.
    /// </summary>
    public void Danger(Vector3 position)
    {
        dangerPoint = position;
        targetAnimator.SetBool("Danger", true);
    }
    /// <summary>
    /// Resets dangerPoint to the world origin and lowers the flag.
    /// </summary>
    public void DangerExit()
    {
        dangerPoint = Vector3.zero;
        targetAnimator.SetBool("Danger", false);
    }

    /// <summary>
    /// Runs as updateAction every frame while walking. It moves forward at moveSpeed, follows the
    /// chaser when chasing, and hands off to AjustAxcel when the angle to the goal exceeds 90. The
    /// walk ends within walkMinDistance.
    /// </summary>
    public override void Walk()
    {
        actionTimer += Time.deltaTime;
        walkRaycastTimer += Time.deltaTime;
        if (walkRaycastTimer > 1)
        {
            walkRayCast();
        }
        myCharacterController.Move(transform.forward * Time.deltaTime * moveSpeed);


        if (isChase)
        {
            // While chasing, walkLimitTimer bounds the chase, and when it runs out the walk ends
            // before the goal is refreshed from the chaser.
            if (walkLimitTimer > 0)
            {
                walkLimitTimer -= Time.deltaTime;
            }
            else
            {
                EndWalk();
                return;
            }
            GoalPosition = new Vector2(chaser.transform.localPosition.x, chaser.transform.localPosition.z);
        }

        Vector2 currentPosition = new Vector2(targetAnimator.transform.localPosition.x, targetAnimator.transform.localPosition.z);
        float distance = Vector2.Distance(GoalPosition, currentPosition);
        float angle = GetBetweenAngle(targetAnimator.transform, GoalPosition);

        // With lockState set, the walk ends instead of turning. Otherwise updateAction is
        // replaced, but this frame still finishes below.
        if (angle > 90)
        {
            if (!lockState)
            {
                updateAction = () =>
                {
                    AjustAxcel();
                };
            }
            else
            {
                EndWalk();
                return;
            }
        }
        if (!lockState)
        {
            targetAnimator.SetInteger("State", 1);
        }
        FaceToTarget(45);
        if (distance <= walkMinDistance)
        {
            EndWalk();
        }
    }

    /// <summary>
    /// Builds the flee goal by taking the danger point into the parent's local space, making it
    /// relative to this mob, then normalising, reversing and scaling it to 20 units. For example, a
    /// danger offset of (3, 0, 4) normalises to (0.6, 0, 0.8) and gives a goal 12 back on x and 16
    /// back on z.
    /// </summary>
    public void StartRun()
    {
        Vector3 ChangeDangerPos = transform.parent.InverseTransformPoint(dangerPoint) - transform.localPosition;
        ChangeDangerPos = ChangeDangerPos.normalized * -1;
        SetGoal(new Vector2(transform.localPosition.x + ChangeDangerPos.x*20, transform.localPosition.z + ChangeDangerPos.z* 20));
        // Running replaces the current action, and any cancel, such as one from AddDamage, ends it
        // through EndWalk.
        updateAction = () =>
        {
            run();
        };
        cancellAction = () =>
        {
            EndWalk();
        };
    }

    /// <summary>
    /// Follows the same loop as Walk, but at moveSpeed times runRate, with animator State 10 and
    /// FaceToTarget(10) instead of 45. It stops at a fixed 1.0 and uses AjustAxcelForRun as its
    /// turning step.
    /// </summary>
    public void run()
    {
        actionTimer += Time.deltaTime;
        walkRaycastTimer += Time.deltaTime;
        if (walkRaycastTimer > 1)
        {
            walkRayCast();
        }
        myCharacterController.Move(transform.forward * Time.deltaTime * moveSpeed * runRate);


        if (isChase)
        {
            if (walkLimitTimer > 0)
            {
                walkLimitTimer -= Time.deltaTime;
            }
            else
            {
                EndWalk();
                return;
            }
            GoalPosition = new Vector2(chaser.transform.localPosition.x, chaser.transform.localPosition.z);
        }

        Vector2 currentPosition = new Vector2(targetAnimator.transform.localPosition.x, targetAnimator.transform.localPosition.z);
        float distance = Vector2.Distance(GoalPosition, currentPosition);
        float angle = GetBetweenAngle(targetAnimator.transform, GoalPosition);

        if (angle > 90)
        {
            if (!lockState)
            {
                updateAction = () =>
                {
                    AjustAxcelForRun();
                };
            }
            else
            {
                EndWalk();
                return;
            }
        }
        if (!lockState)
        {
            targetAnimator.SetInteger("State", 10);
        }
        FaceToTarget(10);
        if (distance <= 1.0f)
        {
            EndWalk();
        }
    }
    /// <summary>
    /// Turns in place with State 2 and FaceToTarget(720) while the absolute angle to the goal
    /// exceeds 1, then restores run with its EndWalk cancel.
    /// </summary>
    public void AjustAxcelForRun()
    {
        if (Mathf.Abs(GetBetweenAngle(targetAnimator.transform, GoalPosition)) > 1)
        {
            if (!lockState)
            {
                targetAnimator.SetInteger("State", 2);
            }
            FaceToTarget(720);
            return;
        }
        updateAction = () =>
        {
            run();
        };
        cancellAction = () =>
        {
            EndWalk();
        };
    }

    void walkRayCast() 
    {
        // The ray starts 0.1 above the feet and reaches 1 unit forward, against layers 0, 3 and 13
        // as set in the mask bits.
        Vector3 origin = transform.position+ new Vector3(0, 0.1f, 0);
        int layerMask = (1) | (1 << 3) | (1 << 13);
        RaycastHit hit;
        if(!Physics.Raycast(new Ray(origin, transform.forward), out hit,1, layerMask))
        {
            return;
        }
        // The yaw of the rotation from forward to the hit normal is converted to radians. The walk
        // ends when its cosine outweighs its sine, that is, when the yaw is nearer 0 or 180
        // degrees than 90 or 270. For example, 30 degrees gives 0.87 against 0.5 and stops, while
        // 60 degrees gives 0.5 against 0.87 and keeps walking.
        float radD = Quaternion.FromToRotation(transform.forward, hit.normal).eulerAngles.y * Mathf.PI / 180f;
        Vector2 hitDir = new Vector2(Mathf.Cos(radD), Mathf.Sin(radD));
        if(Mathf.Abs(hitDir.x)>Mathf.Abs(hitDir.y))
        {
            EndWalk();
        }
        Debug.DrawRay(transform.position + new Vector3(0, 0.1f, 0), Vector3.down*0.11f, Color.red);
    }

   /// <summary>
   /// Runs the base handler first, then matches commands by substring. The checks are independent,
   /// so a string containing several command names runs each of them.
   /// </summary>
   public override void InnerCall_C(string str, string intParamName)
   {
        base.InnerCall_C(str, intParamName);
        if(str.Contains("startMobTalk("))
        {
            // Event type 0 means pick by time of day: morning, noon, evening and night map to 1 to
            // 4, and any other time leaves it at 0.
            int EventType = int.Parse(ArgsParser(str)[0]);
            if (EventType == 0)
            {
                GameScene.dayTimeType currentTime = GameScene.instance.AskDateTimeType();
                if (currentTime == GameScene.dayTimeType.morning)
                {
                    EventType = 1;
                }
                else if (currentTime == GameScene.dayTimeType.noon)
                {
                    EventType = 2;
                }
                else if (currentTime == GameScene.dayTimeType.evening)
                {
                    EventType = 3;
                }
                else if (currentTime == GameScene.dayTimeType.night)
                {
                    EventType = 4;
                }
            }
            StartMobTalk(EventType);
        }
        if(str.Contains("toStructureForMob("))
        {
            string[] args = ArgsParser(str);
            // With no candidate, or only the current goalObject, GoNext is set on the animator and
            // the return skips any later command in this string.
            StructureBase target = SarchTaggedStructure(args[0]);
            if(target == null)
            {
                targetAnimator.SetBool("GoNext", true);
                return;
            }
            // The chaser is placed on the target in world space, then parented to the mob's
            // parent, so its localPosition is in the mob's space and can serve as GoalPosition.
            chaser.target = target.transform;
            chaser.transform.position = target.transform.position;
            chaser.transform.SetParent(transform.parent);
            GoalPosition = new Vector2(chaser.transform.localPosition.x, chaser.transform.localPosition.z);
            goalObject = target.gameObject;
            updateAction = () =>
            {
                FaceToTarget();
            };
        }
        if (str.Contains("toCharacterForMob("))
        {
            string[] args = ArgsParser(str);
            CharacterBase target = SarchTaggedCharacter(args[0]);
            if(target == null)
            {
                targetAnimator.SetBool("GoNext", true);
                return;
            }
            chaser.target = target.transform;
            chaser.transform.position = target.transform.position;
            chaser.transform.SetParent(transform.parent);
            GoalPosition = new Vector2(chaser.transform.localPosition.x, chaser.transform.localPosition.z);
            // Unlike the structure case, this sets isChase, so Walk and run keep following the
            // chaser until walkLimitTimer runs out.
            isChase = true;
            goalObject = target.gameObject;
            updateAction = () =>
            {
                FaceToTarget();
            };
        }
        if(str.Contains("startRun("))
        {
            StartRun();
        }
   }

    /// <summary>
    /// Picks a random opening line for the event type. Qualifying keys end in 1 and have a
    /// ten-thousands part (mod 100) equal to the type. For example, 20031 % 10 = 1 and 20031 /
    /// 10000 = 2, so it matches type 2. At least one key must match, because the draw indexes the
    /// list.
    /// </summary>
    private void StartMobTalk(int eventType)
    {
        isMobtalkExcute = true;
        if (characterTextMaster == null)
        {
            characterTextMaster = MasterData.instance.getCurrentMobText(mobID, knowledge, friendryLevel);
        }
        List<int> eventNumList = new List<int>();
        foreach (KeyValuePair<int, MasterData.MobTextMasterData> eventData in characterTextMaster)
        {
            if (eventData.Key % 10 == 1 && (eventData.Key / 10000) % 100 == eventType)
            {
                eventNumList.Add(eventData.Key);
            }
        }
        int lotNum = Random.Range(0,eventNumList.Count);
        currentEventNum = eventNumList[lotNum];
        talk(currentEventNum,3.0f);
    }

   public override void OnTaklEventButtonClick()
   {
        // Lines of one conversation use consecutive keys, so each press shows key + 1 (20032 after
        // 20031), and the talk ends at the first missing key. StartMobTalk must have loaded
        // characterTextMaster first.
        if (characterTextMaster.ContainsKey(currentEventNum + 1))
        {
            currentEventNum++;
            talk(currentEventNum, 3.0f);
        }
        else
        {
            isMobtalkExcute = false;
            targetAnimator.SetBool("GoNext", true);
        }
   }

    public override void talk(int id, float time,bool isDrive = true, bool isForceAuto = false)
    {
        // The conductor always shows the line, but lip sync and face change only when the line
        // belongs to this character; mob text also accepts the speaker name "self".
        if (useScenarioTextmaster)
        {
            conductor.talk(id, time, talkPosition, isDrive, isForceAuto);
            MasterData.ScenarioTextMasterData textData = MasterData.instance.scenarioTextMaster[id];
            if (textData.characterName == MasterData.instance.CharacterNameCombert(charaName))
            {
                if (GetComponent<IdleControl>() != null)
                {
                    GetComponent<IdleControl>().setLipsyncString(textData.text, time);
                }
                targetAnimator.SetInteger("Face", textData.emotion);
            }
        }
       else
        {
            conductor.talkForMob(id, time, talkPosition, isDrive, isForceAuto);
            MasterData.MobTextMasterData textData = MasterData.instance.mobTextMaster[id];
            if (textData.characterName == MasterData.instance.CharacterNameCombert(charaName) || textData.characterName == "self")
            {
                if (GetComponent<IdleControl>() != null)
                {
                    GetComponent<IdleControl>().setLipsyncString(textData.text, time);
                }
                targetAnimator.SetInteger("Face", textData.emotion);
            }
        }
    }

    public override void StartRandomWalk()
    {
        // Integer Random.Range gives a whole distance of 5 to 19 units, and the angle is drawn in
        // tenths of a degree from 0 to 359.9 before conversion to radians.
        float range = Random.Range(5, 20);
        float angleRand = Random.Range(0, 3600)/10f * Mathf.PI/180;
        SetGoal(new Vector2(transform.localPosition.x + range * Mathf.Cos(angleRand), transform.localPosition.z + range * Mathf.Sin(angleRand)));

        Vector2 currentPosition = new Vector2(targetAnimator.transform.localPosition.x, targetAnimator.transform.localPosition.z);
        float distance = Vector2.Distance(GoalPosition, currentPosition);
        float angle = GetBetweenAngle(targetAnimator.transform, GoalPosition);
        // If either condition holds, AjustAxcel becomes the action and the method returns without
        // setting cancellAction; otherwise Walk starts, with EndWalk as its cancel.
        if (angle > 80 || distance < 100)
        {
            updateAction = () =>
            {
                AjustAxcel();
            };
            return;
        }
        updateAction = () =>
        {
            Walk();
        };
        cancellAction = () =>
        {
            EndWalk();
        };
    }

    public override void TalkCancelled()
    {
        targetAnimator.SetBool("GoNext", true);
    }

    public override void TalkRejected()
    {
        targetAnimator.SetBool("GoNext", true);
    }

    /// <summary>
    /// Writes the IsNearPlayer animator flag on every call as a side effect of the distance test.
    /// </summary>
    bool isNearPlayer()
    {
        if ((GameScene.instance.player.transform.position - transform.position).magnitude < nearDistance)
        {
            targetAnimator.SetBool("IsNearPlayer", true);
            return true;
        }
        else
        {
            targetAnimator.SetBool("IsNearPlayer", false);
            return false;
        }
    }

    /// <summary>
    /// Damage is ignored once HP is 0 or below, or while invincibleTime is positive.
    /// </summary>
    public override void AddDamage(float damage,Vector3 impact)
    {
        //挙動ステートを変更するメソッドを呼ぶ
        if (HP <= 0 || invincibleTime > 0)
        {
            return;
        }
        // The pending cancel runs once and is cleared, so a walk or run stops before the hit
        // reaction.
        if(cancellAction!= null)
        {
            cancellAction();
            cancellAction = null;
        }
        Vector2 impact2 = new Vector2(impact.x,impact.z);
        float power = impact2.magnitude;
        // isUp holds when the impact points downward more strongly than its horizontal size.
        // Either isUp or a positive dot product, meaning the impact runs along the facing, selects
        // DamageState 2; otherwise it is 1. For example, facing (0, 1) hit by (0, -5) gives -5 and
        // state 1.
        bool isUp = (impact.y < 0 && Mathf.Abs(impact.y) > power);
        float direction = Vector2.Dot(new Vector2(transform.forward.x, transform.forward.z), impact2);//衝撃のベクトルと、キャラの正面ベクトルの内積を求める
        if (isUp || direction > 0)
        {
            targetAnimator.SetInteger("DamageState", 2);
        }
        else
        {
            targetAnimator.SetInteger("DamageState", 1);
        }
        Debug.Log(damage.ToString() + "damage");
        HP -= damage;
        if (HP <= 0)
        {
            OnDie();
        }
    }

    /// <summary>
    /// Returns the closest tagged structure other than goalObject, so repeating the command moves
    /// on to a different one. Ties go to the later candidate because of &gt;=, and an empty list
    /// gives null.
    /// </summary>
    protected override StructureBase SarchTaggedStructure(string strtag)
    {
        List<StructureBase> candidates = GameScene.instance.AskStructureWithTag(strtag);
        float minDestance = 999999;
        StructureBase target = null;
        for(int i = 0; i < candidates.Count; i++)
        {
            float currentDistance = Vector3.Distance(transform.position, candidates[i].transform.position);
            if(minDestance >= currentDistance && candidates[i].gameObject != goalObject)
            {
                target = candidates[i];
                minDestance = currentDistance;
            }
        }
        return target;
    }

    /// <summary>
    /// Runs the same nearest search over tagged characters, also skipping goalObject.
    /// </summary>
    protected override CharacterBase SarchTaggedCharacter(string strtag)
    {
        List<CharacterBase> candidates = GameScene.instance.AskCharacterWithTag(strtag);
        float minDestance = 999999;
        CharacterBase target = null;
        for (int i = 0; i < candidates.Count; i++)
        {
            float currentDistance = Vector3.Distance(transform.position, candidates[i].transform.position);
            if (minDestance >= currentDistance && candidates[i].gameObject != goalObject)
            {
                target = candidates[i];
                minDestance = currentDistance;
            }
        }
        return target;
    }

    /// <summary>
    /// Flees from an enemy directly, without DangerSenceor, by using the enemy's position as
    /// dangerPoint.
    /// </summary>
    public void panic(GameObject enemy)
    {
        dangerPoint = enemy.transform.position;
        StartRun();
    }
}
