/*
 * Tests start-up, world changes through SceneRoot, the Teleporter, ActivateTrigger and
 * EventTrigger components, and GameScene's day clock. Most tests start the game and step frames
 * through Host. Trigger tests place a trigger box, set its fields by name with Scenes.Set, put a
 * solid mover box into it on a chosen layer, and then read the target's state or the saved world.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Start-up, world change, scene triggers and day time, on the root scene and worlds of example/Scenes.cs.
public class SceneTests : TestBase
{
    // A trigger box (4 x 2 x 4) at pos, or a plain box when not a trigger.
    internal static GameObject Box(string name, Vector3 pos, bool trigger = true, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.position = pos;
        var box = go.AddComponent<BoxCollider>();
        // At 4 x 2 x 4, the trigger fully contains a default unit box placed at its centre.
        box.size = new Vector3(4, 2, 4);
        box.isTrigger = trigger;
        return go;
    }

    static Transform Player => GameScene.instance.player.transform;

    [Theory]
    [InlineData("JA_JP", "はじまりの町", "はい")]
    [InlineData("EN_US", "Starting Town", "Yes")]
    public void StartUp_NoHeadsetMastersSaveFileAndSlot1World(string lang, string world1, string yes)
    {
        // isVR is set to true first so the test can see start-up turn it off when no headset is
        // present.
        InputManager.isVR = true;
        Scenes.Start(lang);
        Assert.False(InputManager.isVR);
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
        Assert.False(Cursor.visible);
        // The texts come from the masters for the chosen language, so each row gives its own world
        // name and "yes" text.
        Assert.Equal(world1, MasterData.instance.worldMaster[1].worldName);
        Assert.Equal(yes, MasterData.instance.textConstMaster["yes"].text);
        Assert.NotEmpty(MasterData.instance.scenarioTextMaster);
        Assert.NotEmpty(MasterData.instance.mobTextMaster);
        Assert.NotEmpty(MasterData.instance.nameConvertMaster);
        Assert.True(File.Exists(Path.Combine(dataPath, "savedata.json")));
        Assert.True(PlayerData.Instance.IsLoaded);
        Assert.Same(Scenes.root.GetComponent<PlayerData>(), PlayerData.Instance);
        Assert.Same(Scenes.root.GetComponent<AudioManager>(), AudioManager.Instance);
        Assert.Same(Scenes.root.GetComponent<SceneRoot>(), SceneRoot.Instance);
        Assert.Equal(1, Scenes.WorldId());
        // The started world hangs under sceneRoot as its only child.
        Assert.Same(Scenes.sceneRoot, GameScene.instance.transform.parent);
        Assert.Equal(1, Scenes.sceneRoot.childCount);
    }

    [Fact]
    public void SceneChangeById_BlacksOutSwapsTheWorldKeepsDayTimeAndResetsLocks()
    {
        Scenes.Start("JA_JP");
        GameScene old = GameScene.instance;
        // After 30 frames the fade is black and about half opaque while the old scene still
        // exists. After 100 more frames the change has completed.
        old.dayTime = 700;
        InputManager.instance.AddRock();
        SceneRoot.Instance.SceneChange(2);
        Host.Step(30);
        Assert.True(Scenes.whiteOut.gameObject.activeSelf);
        Assert.Equal(0f, Scenes.whiteOut.color.r);
        Assert.InRange(Scenes.whiteOut.color.a, 0.4f, 0.6f);
        Assert.Same(old, GameScene.instance);
        Host.Step(100);
        Assert.Equal(2, Scenes.WorldId());
        // Unity's overloaded == reports a destroyed object as null even though the reference
        // remains.
        Assert.True(old == null);
        Assert.Equal(1, Scenes.sceneRoot.childCount);
        Assert.Equal("2", PlayerData.Instance.GetFromUser("world"));
        Assert.Equal(2, PlayerData.Instance.playerWorldNum);
        // dayTime carries over from 700; the upper bound of 702 allows for the frames that ran.
        Assert.InRange(float.Parse(PlayerData.Instance.GetFromUser("dayTime")), 700f, 702f);
        Assert.False(Scenes.whiteOut.gameObject.activeSelf);
        Assert.False(InputManager.instance.GetIsRock());
    }

    /// <summary>
    /// Each row gives the call used, the world after 130 frames, the saved user world, and whether
    /// the fade is active at 30 and at 130 frames. Only SceneChange(2, false) leaves the fade on at
    /// the end. Changing by name reaches world 2 but leaves "1" saved. The reload without black-out
    /// in shows no fade at 30 frames.
    /// </summary>
    [Theory]
    [InlineData("id, no clear", 2, "2", true, true)]
    [InlineData("name", 2, "1", true, false)]
    [InlineData("reload", 1, "1", true, false)]
    [InlineData("reload without black-out in", 1, "1", false, false)]
    public void WorldChange_Variants(string how, int world, string userWorld, bool blackAtHalf, bool blackAtEnd)
    {
        Scenes.Start("JA_JP");
        GameScene old = GameScene.instance;
        InputManager.instance.AddRock();
        switch (how)
        {
            case "id, no clear": SceneRoot.Instance.SceneChange(2, false); break;
            case "name": SceneRoot.Instance.SceneChange("World2"); break;
            case "reload": SceneRoot.Instance.ReloadScene(); break;
            default: SceneRoot.Instance.ReloadSceneWithOutBlackOutIn(); break;
        }
        Host.Step(30);
        Assert.Equal(blackAtHalf, Scenes.whiteOut.gameObject.activeSelf);
        Host.Step(100);
        Assert.True(old == null);
        Assert.Equal(world, Scenes.WorldId());
        Assert.Equal(userWorld, PlayerData.Instance.GetFromUser("world"));
        Assert.Equal(blackAtEnd, Scenes.whiteOut.gameObject.activeSelf);
        Assert.False(InputManager.instance.GetIsRock());
    }

    [Fact]
    public void TeleporterMovesThePlayer_ActivateTriggerActivates_EventTriggerChangesWorld()
    {
        Scenes.Start("JA_JP");
        var lamp = new GameObject("Lamp");
        // The lamp starts inactive, and the ActivateTrigger at (-20, 1, -4) turns it on. The goal
        // the Teleporter sends the player to lies inside that trigger.
        lamp.SetActive(false);
        Scenes.Set(Box("Activate", new Vector3(-20, 1, -4)).AddComponent<ActivateTrigger>(), "target", lamp);
        var goal = new GameObject("Goal");
        goal.transform.position = new Vector3(-20, 0, -4);
        Scenes.Set(Box("Teleporter", Player.position + Vector3.up).AddComponent<Teleporter>(), "targetPosition", goal.transform);
        GameObject crate = Box("Crate", Player.position + Vector3.up, false, 6);
        Host.Step(3);
        Assert.Equal(new Vector3(-20, 0, -4), Player.position);
        // The crate on layer 6 starts in the same spot as the teleporter box and is expected at
        // (-10, 1, -10).
        Assert.Equal(new Vector3(-10, 1, -10), crate.transform.position);
        Assert.True(lamp.activeSelf);

        Player.position = new Vector3(-10, 0, -20);   // into "ToWorld2"
        Host.Step(130);
        Assert.Equal(2, Scenes.WorldId());
    }

    // A mover on `layer` is put into the trigger for `frames` frames, then taken out when `exit`.
    static void Visit(Vector3 at, int layer, int frames, bool exit)
    {
        GameObject mover = Box("Mover", at, false, layer);
        Host.Step(frames);
        if (!exit) return;
        // Moving the mover 100 units up takes it out of the trigger, and two frames let the exit
        // register.
        mover.transform.position = at + new Vector3(0, 100, 0);
        Host.Step(2);
    }

    /// <summary>
    /// Each row gives the operation, the timing, the mover's layer, the frames it stays inside,
    /// whether it exits, and the target's state before and after. A layer 0 mover is ignored.
    /// OnExit acts only when the mover leaves. With the 0.5 s stay, 20 frames are too few and 40
    /// are enough. Toggle on OnStay ends active after 60 frames.
    /// </summary>
    [Theory]
    [InlineData(ActivateTrigger.switchtype.Active, ActivateTrigger.Timing.OnEnter, 6, 2, false, false, true)]
    [InlineData(ActivateTrigger.switchtype.Active, ActivateTrigger.Timing.OnEnter, 0, 2, false, false, false)]
    [InlineData(ActivateTrigger.switchtype.Deactive, ActivateTrigger.Timing.OnEnter, 6, 2, false, true, false)]
    [InlineData(ActivateTrigger.switchtype.Toggle, ActivateTrigger.Timing.OnExit, 6, 2, false, true, true)]
    [InlineData(ActivateTrigger.switchtype.Toggle, ActivateTrigger.Timing.OnExit, 6, 2, true, true, false)]
    [InlineData(ActivateTrigger.switchtype.Active, ActivateTrigger.Timing.OnStay, 6, 20, false, false, false)]
    [InlineData(ActivateTrigger.switchtype.Active, ActivateTrigger.Timing.OnStay, 6, 40, false, false, true)]
    [InlineData(ActivateTrigger.switchtype.Toggle, ActivateTrigger.Timing.OnStay, 6, 60, false, false, true)]
    public void ActivateTrigger_OperationsTimingsAndLayer(ActivateTrigger.switchtype op, ActivateTrigger.Timing timing,
        int layer, int frames, bool exit, bool before, bool after)
    {
        var target = new GameObject("Target");
        target.SetActive(before);
        var trigger = Box("Trigger", Vector3.zero).AddComponent<ActivateTrigger>();
        Scenes.Set(trigger, "target", target);
        Scenes.Set(trigger, "operation", op);
        Scenes.Set(trigger, "timing", timing);
        Scenes.Set(trigger, "stayDuratyion", 0.5f);
        Host.Step();
        Visit(Vector3.zero, layer, frames, exit);
        Assert.Equal(after, target.activeSelf);
    }

    // World 1 started, an EventTrigger to world 2 (0.5 s to stay) at (50, 50, 50).
    static void StartWithTriggerToWorld2(EventTrigger.Timing timing)
    {
        Scenes.Start("JA_JP");
        var trigger = Box("Trigger", new Vector3(50, 50, 50)).AddComponent<EventTrigger>();
        Scenes.Set(trigger, "sceneNum", 2);
        Scenes.Set(trigger, "timing", timing);
        Scenes.Set(trigger, "stayDuratyion", 0.5f);
        Host.Step();
    }

    /// <summary>
    /// The saved world turns to "2" only when the trigger fires. Layer 0 never fires it, OnStay
    /// needs 40 frames rather than 20, and OnExit waits for the mover to leave.
    /// </summary>
    [Theory]
    [InlineData(EventTrigger.Timing.OnEnter, 0, 2, false, "1")]
    [InlineData(EventTrigger.Timing.OnStay, 6, 20, false, "1")]
    [InlineData(EventTrigger.Timing.OnStay, 6, 40, false, "2")]
    [InlineData(EventTrigger.Timing.OnExit, 6, 2, false, "1")]
    [InlineData(EventTrigger.Timing.OnExit, 6, 2, true, "2")]
    public void EventTrigger_TimingsAndLayer(EventTrigger.Timing timing, int layer, int frames, bool exit, string world)
    {
        StartWithTriggerToWorld2(timing);
        Visit(new Vector3(50, 50, 50), layer, frames, exit);
        Assert.Equal(world, PlayerData.Instance.GetFromUser("world"));
    }

    [Fact]
    public void EventTrigger_StayIsNotResetByAnotherObjectPassingThrough()
    {
        StartWithTriggerToWorld2(EventTrigger.Timing.OnStay);
        // The layer 6 mover stays throughout while a layer 0 object enters and leaves over 4
        // frames. The layer 6 mover is then inside for 20 + 4 + 18 = 42 frames, so its stay
        // completes.
        Box("Mover", new Vector3(50, 50, 50), false, 6);
        Host.Step(20);
        Visit(new Vector3(50, 50, 50), 0, 2, true);
        Host.Step(18);
        Assert.Equal("2", PlayerData.Instance.GetFromUser("world"));
    }

    [Fact]
    public void DayTimeRunsAndIsSavedAndRestoredWithLightControl()
    {
        Scenes.Start("JA_JP");
        // From 1019.5, 60 frames move dayTime by about 1, into the evening band that starts at
        // 1020.
        GameScene.instance.dayTime = 1019.5f;
        Host.Step(60);
        Assert.InRange(GameScene.instance.dayTime, 1020.4f, 1020.6f);
        Assert.Equal(GameScene.dayTimeType.evening, GameScene.instance.AskDateTimeType());
        PlayerData.Instance.Save(1);

        Host.Clear();
        Scenes.Start("JA_JP");
        // After saving slot 1 and clearing the host, a fresh start restores a value between 1020.5
        // and 1024.
        Assert.InRange(GameScene.instance.dayTime, 1020.5f, 1024f);
        GameScene.instance.dayTime = 1439.5f;   // a new day begins at 0
        Host.Step(60);
        // From 1439.5 the clock passes 1440 and comes back to about 0.5.
        Assert.InRange(GameScene.instance.dayTime, 0.4f, 0.6f);
    }

    /// <summary>
    /// The rows bound each band. Night runs below 300, morning from 300 and noon from 600. Evening
    /// runs from 1020 and night again from 1140. The value 1740 reads like 300, so a value past a
    /// 1440-long day is taken modulo that day.
    /// </summary>
    [Theory]
    [InlineData(299.9f, GameScene.dayTimeType.night)]
    [InlineData(300f, GameScene.dayTimeType.morning)]
    [InlineData(599.9f, GameScene.dayTimeType.morning)]
    [InlineData(600f, GameScene.dayTimeType.noon)]
    [InlineData(1019.9f, GameScene.dayTimeType.noon)]
    [InlineData(1020f, GameScene.dayTimeType.evening)]
    [InlineData(1139.9f, GameScene.dayTimeType.evening)]
    [InlineData(1140f, GameScene.dayTimeType.night)]
    [InlineData(1440f + 300f, GameScene.dayTimeType.morning)]
    public void AskDateTimeType_Bands(float dayTime, GameScene.dayTimeType expected)
    {
        // A bare GameScene, without a started game, is enough for AskDateTimeType.
        var scene = new GameObject("World").AddComponent<GameScene>();
        scene.dayTime = dayTime;
        Assert.Equal(expected, scene.AskDateTimeType());
    }
}
