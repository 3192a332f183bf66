/*
 * Tests CharacterBase movement and timing on characters under one World object that carries a
 * GameScene. Character builds each one, gives it an Animator through its targetAnimator field, and
 * the tests drive it with SetGoal, StartWalk or Call_C commands, then step the host and read the
 * Animator's State and GoNext. The save tests also create an AudioManager and a PlayerData, load
 * slot 1, change parameters with commands, and save and reload that slot to see what PlayerData
 * keeps.
 */
using UnityEngine;
using Xunit;

// CharacterBase walking and its saved parameters, on a bare GameScene.
public class CharacterTests : TestBase
{
    GameObject world;

    CharacterBase Character(Vector3 pos, float yaw = 0f, string id = "mina", bool save = false)
    {
        // The World and its GameScene are made on the first call only, so all characters of one
        // test share them; each test has its own class instance and so its own World.
        if (world == null)
        {
            world = new GameObject("World");
            world.AddComponent<GameScene>();
        }
        var go = new GameObject(id);
        go.transform.SetParent(world.transform);
        go.transform.localPosition = pos;
        go.transform.localRotation = Quaternion.Euler(0, yaw, 0);
        var c = go.AddComponent<CharacterBase>();
        // targetAnimator is set to the Animator on the character itself, which is the one Anim
        // reads.
        Scenes.Set(c, "targetAnimator", go.AddComponent<Animator>());
        c.characterID = id;
        c.isSave = save;
        return c;
    }

    static Animator Anim(CharacterBase c) => c.GetComponent<Animator>();

    [Fact]
    public void StartWalkTurnsToTheGoalWalksAndEndsWithGoNext()
    {
        // Yaw 90 faces +x and the goal (0, 5) lies along +z, so the character first has to turn by
        // 90 degrees.
        CharacterBase c = Character(Vector3.zero, yaw: 90f);
        Host.Step(1);
        c.SetGoal(new Vector2(0, 5));
        c.StartWalk();
        Host.Step(30);
        // Thirty frames in, the character is expected in State 2 with GoNext still false.
        Assert.Equal(2, Anim(c).GetInteger("State"));
        Assert.False(Anim(c).GetBool("GoNext"));
        Host.Step(90);
        Assert.True(Anim(c).GetBool("GoNext"));
        Assert.Equal(0, Anim(c).GetInteger("State"));
        // At the end the character must face +z, the direction of the goal, within 0.001.
        Assert.InRange(c.transform.forward.z, 0.999f, 1f);
    }

    [Fact]
    public void RandomWalk_HeadsForAPointInsideWalkArea()
    {
        CharacterBase c = Character(Vector3.zero);
        c.walkArea = new Rect(30, 40, 10, 10);
        Host.Step(1);
        c.StartRandomWalk();
        Host.Step(90);
        Vector3 f = c.transform.forward;
        Assert.Equal(1, Anim(c).GetInteger("State"));
        Assert.False(Anim(c).GetBool("GoNext"));
        // The walk area spans x 30 to 40 and z 40 to 50, so any point in it seen from the origin
        // gives z / x between 40 / 40 = 1 and 50 / 30 ≈ 1.67, with 0.03 of slack on each side.
        Assert.InRange(f.z / f.x, 40f / 40f - 0.03f, 50f / 30f + 0.03f);
    }

    [Theory]
    [InlineData("startWalk(true)", 0.5f)]
    [InlineData("startWalk()", 0f)]
    public void Walk_EndsNearTheGoal_PinPointWalkLandsOnIt(string command, float endZ)
    {
        CharacterBase c = Character(Vector3.zero);
        Host.Step(1);
        // The goal is only 0.5 ahead, so in three frames startWalk(true) is expected to land on z
        // 0.5 while startWalk() finishes without moving.
        c.SetGoal(new Vector2(0, 0.5f));
        c.Call_C(command, "p");
        Host.Step(3);
        Assert.True(Anim(c).GetBool("GoNext"));
        Assert.Equal(endZ, c.transform.localPosition.z, 4);
    }

    // An inactive player for the character to chase or face, and the character's chaser.
    static void PlayerAt(CharacterBase c, Vector3 position)
    {
        var playerObj = new GameObject("Player");
        playerObj.SetActive(false);
        playerObj.transform.position = position;
        GameScene.instance.player = playerObj.AddComponent<Player>();
        c.chaser = new GameObject("Chaser").AddComponent<TargetChaser>();
    }

    [Fact]
    public void ChasePlayer_FollowsUntilTheTimeLimitThenEnds()
    {
        CharacterBase c = Character(Vector3.zero);
        PlayerAt(c, new Vector3(0, 0, 50));
        Host.Step(1);
        // With argument 1 the chase must still be walking (State 1) after 30 frames and have ended
        // with State 0 and GoNext after 70.
        c.Call_C("chasePlayer(1)", "p");
        Host.Step(30);
        Assert.Equal(1, Anim(c).GetInteger("State"));
        Assert.False(Anim(c).GetBool("GoNext"));
        Host.Step(40);
        Assert.Equal(0, Anim(c).GetInteger("State"));
        Assert.True(Anim(c).GetBool("GoNext"));
    }

    [Fact]
    public void FaceToPlayer_TurnsWithoutWalkingThenGoesNext()
    {
        // Yaw 180 faces -z and the player is along +x, so the turn is 90 degrees with no step to
        // walk.
        CharacterBase c = Character(Vector3.zero, yaw: 180f);
        PlayerAt(c, new Vector3(20, 0, 0));
        Host.Step(1);
        c.Call_C("faceToPlayer()", "p");
        Host.Step(20);
        Assert.Equal(2, Anim(c).GetInteger("State"));
        Host.Step(100);
        Assert.True(Anim(c).GetBool("GoNext"));
        // State 2 is still set when GoNext turns true, and the position stays at the origin.
        Assert.Equal(2, Anim(c).GetInteger("State"));
        Assert.InRange(c.transform.forward.x, 0.999f, 1f);
        Assert.Equal(Vector3.zero, c.transform.position);
    }

    [Theory]
    [InlineData(0, "true")]
    [InlineData(1, "3")]
    [InlineData(2, "1.5")]
    public void WaitForSecond_SetsTheParameterOnceTheTimeIsUp(int type, string value)
    {
        CharacterBase c = Character(Vector3.zero);
        Host.Step(1);
        // paramType picks how param is read: 0 as a bool, 1 as an int, 2 as a float, matching the
        // three InlineData rows.
        c.WaitForSecond(new CharacterBase.ExcuteLater { duration = 0.5f, paramName = "Act", param = value, paramType = type, isActive = true });
        Host.Step(20);
        // Twenty frames is before the 0.5 s wait ends, so every type of "Act" must still be at its
        // default.
        Assert.False(Anim(c).GetBool("Act") || Anim(c).GetInteger("Act") != 0 || Anim(c).GetFloat("Act") != 0f);
        Host.Step(15);
        Assert.True(type == 0 ? Anim(c).GetBool("Act") : type == 1 ? Anim(c).GetInteger("Act") == 3 : Anim(c).GetFloat("Act") == 1.5f);
    }

    PlayerData LoadedData()
    {
        // An AudioManager is made before the PlayerData, and one step runs before Load(1).
        new GameObject("Audio").AddComponent<AudioManager>();
        var data = new GameObject("Data").AddComponent<PlayerData>();
        Host.Step(1);
        data.Load(1);
        return data;
    }

    int Param(CharacterBase c, string name)
    {
        c.Call_C("readFromCharacterParam(" + name + ")", "p");
        return Anim(c).GetInteger("p");
    }

    [Fact]
    public void SavedCharacterKeepsLoveFatigueHateAcrossSaveAndLoad()
    {
        PlayerData data = LoadedData();
        CharacterBase mina = Character(Vector3.zero, save: true);
        Host.Step(1);
        // Starting from love 0, fatigue 100 and hate 0, these commands give love 5, fatigue 100 -
        // 30 = 70 and hate 2.
        mina.Call_C("addToCharacterParam(love,5)$decFromCharacterParam(fatigue,30)$witeToCharacterParam(hate,2)", "p");
        data.Save(1);
        Object.Destroy(mina.gameObject);
        // Unity destroys objects only at the end of the frame, so the step makes sure the first
        // mina is gone before the second one loads.
        Host.Step(1);

        data.Load(1);
        CharacterBase again = Character(Vector3.zero, save: true);
        Host.Step(1);
        Assert.Equal(5, Param(again, "love"));
        Assert.Equal(70, Param(again, "fatigue"));
        Assert.Equal(2, Param(again, "hate"));
    }

    [Fact]
    public void SaveData_NewCharacterGetsDefaults_OnlyIsSaveCharactersAndTheThreeParamsAreWritten()
    {
        PlayerData data = LoadedData();
        CharacterBase mina = Character(Vector3.zero, save: true);
        CharacterBase mob = Character(new Vector3(3, 0, 0), id: "mob");
        Host.Step(1);
        mina.Call_C("addToCharacterParam(mood,4)", "p");
        mob.Call_C("addToCharacterParam(love,9)", "p");

        // Only the isSave character gets an entry, so "mob" is absent.
        Assert.False(data.characters.ContainsKey("mob"));
        PlayerData.characterDataObject saved = data.characters["mina"];
        // The saved entry still holds the defaults 0, 100, 0 and 0 for mood, though mina's own
        // mood already reads 4, because no Save has run.
        Assert.Equal(0, saved.readFromParam("love"));
        Assert.Equal(100, saved.readFromParam("fatigue"));
        Assert.Equal(0, saved.readFromParam("hate"));
        Assert.Equal(0, saved.readFromParam("mood"));
        Assert.Equal(4, Param(mina, "mood"));
        Assert.Equal(9, Param(mob, "love"));
    }
}
