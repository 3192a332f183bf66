/*
 * Tests mob behaviour: the spawner placed in world 1, and the example's mob prefab put into the
 * forest world, where StartInForest places the player. The tests cover spawning and despawning,
 * the hair-colour lists that set knowledge, talking by time of day, choosing structure and
 * character goals, fleeing from a moving DamageArea and the damage state. Mob instantiates the
 * prefab under the GameScene, Get reads private fields by reflection, and Anim reads the Animator
 * parameters the mob sets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Mobs: the spawner of world 1; the example's mob prefab put into world 2.
public class MobTests : TestBase
{
    static void StartInForest() => PlayerTests.StartInForest();

    static MobCharacters Mob(Vector3 pos)
    {
        GameObject go = Object.Instantiate(Scenes.mobPrefab, GameScene.instance.transform);
        go.transform.position = pos;
        return go.GetComponent<MobCharacters>();
    }

    /// <summary>
    /// GetField returns null for a field name that doesn't exist, and GetValue is then called on
    /// null, so a misspelt field name throws.
    /// </summary>
    static T Get<T>(object o, string field) =>
        (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

    static Animator Anim(MobCharacters m) => m.GetComponent<Animator>();

    static T Add<T>(string name, Vector3 pos) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(GameScene.instance.transform);
        go.transform.position = pos;
        return go.AddComponent<T>();
    }

    [Fact]
    public void SpawnerSpawnsAMobByThePlayerThatDespawnsFarAway()
    {
        Scenes.Start("JA_JP");
        // The loop stops as soon as a character appears, waiting at most 300 frames.
        for (int i = 0; i < 300 && GameScene.instance.characters.Count == 0; i++) Host.Step(1);
        var mob = (MobCharacters)GameScene.instance.characters.Single();
        Assert.Equal(new Vector3(-14, 0, -10), mob.transform.position);
        Assert.Same(GameScene.instance.transform, mob.transform.parent);
        Assert.Single(mob.GetComponentsInChildren<SkinnedMeshRenderer>(), r => r.name.StartsWith("Hair"));

        // Moving the player 86 m away along x must remove the mob within two frames; Unity's ==
        // reports the destroyed mob as null.
        GameScene.instance.player.transform.position = new Vector3(-100, 0, -10);
        Host.Step(2);
        Assert.True(mob == null);
        Assert.Empty(GameScene.instance.characters);
    }

    [Theory]
    [InlineData("limit reached")]
    [InlineData("player far away")]
    [InlineData("way blocked")]
    public void Spawner_SpawnsNothing(string situation)
    {
        StartInForest();
        // Only the "limit reached" case gets spawnLimit 0; the others keep room for three mobs.
        GameScene.instance.spawnLimit = situation == "limit reached" ? 0 : 3;
        // The spawner stands 5 m ahead, or 70 m in the "player far away" case.
        var spawner = Add<MobSpawner>("Spawner", situation == "player far away" ? new Vector3(0, 0, 70) : new Vector3(0, 0, 5));
        Scenes.Set(spawner, "SpawnTarget", Scenes.mobPrefab);
        // A bare BoxCollider at (0, 1, 7) stands near the spawner in the "way blocked" case.
        if (situation == "way blocked") Add<BoxCollider>("Wall", new Vector3(0, 1, 7));
        int seen = 0;
        for (int i = 0; i < 240; i++)
        {
            Host.Step(1);
            // Counting every frame catches a mob that appears and disappears within the 240
            // frames.
            seen += GameScene.instance.GetComponentsInChildren<MobCharacters>().Length;
        }
        Assert.Equal(0, seen);
    }

    [Theory]
    [InlineData("kasikoi", 3)]
    [InlineData("plain", 2)]
    [InlineData("obaka", 1)]
    public void Look_HairColourMovesTheKnowledgeBand(string colours, int knowledge)
    {
        StartInForest();
        MobCharacters mob = Mob(new Vector3(0, 0, 5));
        var all = new List<int> { 1, 2, 3 };
        // All three colour values go into one list at a time, so knowledge is expected to be 3
        // with kasikoiColors, 1 with obakaColors and 2 with neither.
        Scenes.Set(mob, "kasikoiColors", colours == "kasikoi" ? all : new List<int>());
        Scenes.Set(mob, "obakaColors", colours == "obaka" ? all : new List<int>());
        // The fixed seed makes the friendryLevel draw repeatable, and it must fall between 1 and
        // 4.
        Random.InitState(13);
        Host.Step(1);
        Assert.Equal(knowledge, Get<int>(mob, "knowledge"));
        Assert.InRange(Get<int>(mob, "friendryLevel"), 1, 4);
    }

    MobCharacters TalkingMob(float dayTime, string command)
    {
        StartInForest();
        // dayTime is set before the mob's first step, so the greeting uses this time.
        GameScene.instance.dayTime = dayTime;
        MobCharacters mob = Mob(new Vector3(1, 0, 1));
        Scenes.Set(mob, "kasikoiColors", new List<int> { 1, 2, 3 });
        Host.Step(1);
        mob.Call_C(command, "p");
        return mob;
    }

    /// <summary>
    /// At dayTime 700, startMobTalk(4) is expected to give the night line and face 2, which 1200
    /// gives with argument 0.
    /// </summary>
    [Theory]
    [InlineData(330f, "startMobTalk(0)", "おはよう、いい朝ですね。", 1)]
    [InlineData(700f, "startMobTalk(0)", "こんにちは。", 0)]
    [InlineData(1050f, "startMobTalk(0)", "そろそろ日が暮れますね。", 0)]
    [InlineData(1200f, "startMobTalk(0)", "夜道は気をつけて。", 2)]
    [InlineData(700f, "startMobTalk(4)", "夜道は気をつけて。", 2)]
    public void MobTalk_PicksALineForTheTimeOfDay(float dayTime, string command, string text, int face)
    {
        MobCharacters mob = TalkingMob(dayTime, command);
        Host.Step(200);
        TextWindow window = Scenes.root.GetComponentsInChildren<TextWindow>().Single();
        Assert.Equal(text, window.messageText.text);
        Assert.Equal("mob", window.nameText.text);
        Assert.Equal(face, Anim(mob).GetInteger("Face"));
    }

    [Fact]
    public void MobTalk_EndsWhenThePlayerWalksAway()
    {
        MobCharacters mob = TalkingMob(700f, "startMobTalk(0)");
        Host.Step(10);
        Assert.Single(Scenes.root.GetComponentsInChildren<TextWindow>());
        // The player goes to (10, 0, 0), about 9 m from the mob at (1, 0, 1), and within two
        // frames the window must close and IsNearPlayer turn false.
        GameScene.instance.player.transform.position = new Vector3(10, 0, 0);
        Host.Step(2);
        Assert.Empty(Scenes.root.GetComponentsInChildren<TextWindow>());
        Assert.False(Anim(mob).GetBool("IsNearPlayer"));
    }

    [Fact]
    public void Targets_NearestStructureOrCharacterOtherThanTheLastGoal()
    {
        StartInForest();
        MobCharacters mob = Mob(new Vector3(0, 0, 10));
        // NearShop is 4 m from the mob and FarShop 12 m, both tagged "shop".
        var near = Add<StructureBase>("NearShop", new Vector3(4, 0, 10));
        var far = Add<StructureBase>("FarShop", new Vector3(-12, 0, 10));
        near.structureTag = far.structureTag = "shop";
        var friend = Add<CharacterBase>("Friend", new Vector3(0, 0, 20));
        friend.characterTag = "friend";
        Host.Step(2);

        mob.Call_C("toStructureForMob(shop)", "p");
        Assert.Same(near.gameObject, mob.goalObject);
        Host.Step(150);
        Assert.True(Anim(mob).GetBool("GoNext"));
        // After 150 frames the mob has reached NearShop, set GoNext, and faces +x towards it.
        Assert.InRange(mob.transform.forward.x, 0.99f, 1f);

        mob.Call_C("toStructureForMob(shop)", "p");
        // The second "shop" request skips the last goal, NearShop, and so picks FarShop.
        Assert.Same(far.gameObject, mob.goalObject);
        Anim(mob).SetBool("GoNext", false);
        // With no structure tagged "none", GoNext is set at once.
        mob.Call_C("toStructureForMob(none)", "p");
        Assert.True(Anim(mob).GetBool("GoNext"));
        mob.Call_C("toCharacterForMob(friend)", "p");
        Assert.Same(friend.gameObject, mob.goalObject);
        Anim(mob).SetBool("GoNext", false);
        mob.Call_C("toCharacterForMob(friend)", "p");   // the only friend is already the goal
        Assert.True(Anim(mob).GetBool("GoNext"));
    }

    [Fact]
    public void DangerSensor_FastHeavyAreaMakesTheMobFlee()
    {
        StartInForest();
        MobCharacters mob = Mob(new Vector3(0, 0, 10));
        // The boulder starts 8 m to the left, 1.5 m off the mob's line on z, and moves at 20 m/s
        // along +x with mass 100.
        var area = Add<DamageArea>("Boulder", new Vector3(-8, 1, 11.5f));
        area.gameObject.AddComponent<BoxCollider>();
        var body = area.gameObject.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.velocity = new Vector3(20, 0, 0);
        area.mass = 100;
        // The loop stops as soon as Danger turns true, waiting at most 60 frames.
        for (int i = 0; i < 60 && !Anim(mob).GetBool("Danger"); i++) Host.Step(1);
        Assert.True(Anim(mob).GetBool("Danger"));

        mob.Call_C("startRun()", "p");
        Host.Step(20);
        Assert.Equal(10, Anim(mob).GetInteger("State"));
        Host.Step(100);
        Assert.False(Anim(mob).GetBool("Danger"));
        // After fleeing, the mob must stand between x 4 and 30 and between z 0 and 9, away from
        // its start at z 10.
        Assert.InRange(mob.transform.position.x, 4f, 30f);
        Assert.InRange(mob.transform.position.z, 0f, 9f);
    }

    /// <summary>
    /// An impact of (0, 0, 3) and one of (1, -5, 0) give DamageState 2, while (0, 0, -3) gives 1.
    /// </summary>
    [Theory]
    [InlineData(0f, 0f, 3f, 2)]
    [InlineData(0f, 0f, -3f, 1)]
    [InlineData(1f, -5f, 0f, 2)]
    public void Damage_SetsDamageStateByTheImpact(float x, float y, float z, int state)
    {
        StartInForest();
        MobCharacters mob = Mob(new Vector3(0, 0, 10));
        Host.Step(1);
        mob.AddDamage(10f, new Vector3(x, y, z));
        // After 10 damage, HP is expected to read -9.
        Assert.Equal((state, -9f), (Anim(mob).GetInteger("DamageState"), mob.HP));
    }
}
