/*
 * Drives the Player through a simulated host and checks it. Each test starts the game from a save
 * file that puts slot 1 in world 2. It then presses keys, sets mouse axes or steps frames through
 * Host, and asserts on the player's transform, camera, offsets and raycasters, or on the scene
 * that follows. Start must run first in every test: it writes the save file, starts the scenes and
 * caches the player that Pos and Part read. The helpers build collider boxes under the scene, hold
 * keys for a set number of frames and trace a jump's height.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The player as the program starts it, in world 2 (saved in slot 1): no city to build.
public class PlayerTests : TestBase
{
    Player player;

    internal static void StartInForest()
    {
        // The innermost data holds world 2 under "world". It is wrapped twice, first under "user"
        // and then under "1", and each inner level is stored as a JSON string rather than a nested
        // object.
        var json = new Dictionary<string, string> { { "world", "2" } };
        foreach (string key in new[] { "user", "1" }) json = new Dictionary<string, string> { { key, JsonMapper.ToJson(json) } };
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "savedata.json"), JsonMapper.ToJson(json));
        // The file is written before Scenes.Start so that start-up finds slot 1 already on disk.
        Scenes.Start("JA_JP");
    }

    void Start()
    {
        StartInForest();
        // player is only set after the start, and Pos and Part dereference it, so every test calls
        // Start before anything else.
        player = GameScene.instance.player;
    }

    Vector3 Pos => player.transform.position;

    /// <summary>
    /// Presses all the keys together and steps the given frames with them held. It then releases
    /// them and steps one more frame so the release is seen before the caller asserts, which makes
    /// Hold(30, ...) span 31 frames in all.
    /// </summary>
    void Hold(int frames, params KeyCode[] keys)
    {
        foreach (KeyCode k in keys) Host.Press(k);
        Host.Step(frames);
        foreach (KeyCode k in keys) Host.Release(k);
        Host.Step(1);
    }

    /// <summary>
    /// Creates a named object at pos on the given layer with a default unit BoxCollider, parented
    /// under the current GameScene's transform.
    /// </summary>
    GameObject Box(string name, Vector3 pos, int layer)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.SetParent(GameScene.instance.transform);
        go.transform.position = pos;
        go.AddComponent<BoxCollider>();
        return go;
    }

    /// <summary>
    /// The true argument includes inactive children, so a hidden part such as a raycaster can still
    /// be found; First throws if no child has that name.
    /// </summary>
    Transform Part(string name) => player.GetComponentsInChildren<Transform>(true).First(t => t.name == name);

    // ---- movement ----

    [Fact]
    public void HoldingWWalksAlongTheCamera()
    {
        Start();
        Hold(30, KeyCode.W);
        // Starting at the origin, 30 held frames of W walk about 2 units along +z.
        Assert.InRange(Pos.z, 1.9f, 2.1f);
    }

    /// <summary>
    /// Each row gives a key, whether LeftShift is held, and the expected x and z after 30 frames. A
    /// plain walk covers 2 units, and shift with W doubles that to 4.
    /// </summary>
    [Theory]
    [InlineData(KeyCode.A, false, -2f, 0f)]
    [InlineData(KeyCode.S, false, 0f, -2f)]
    [InlineData(KeyCode.D, false, 2f, 0f)]
    [InlineData(KeyCode.W, true, 0f, 4f)]
    public void Movement_KeysAndDash(KeyCode key, bool shift, float x, float z)
    {
        Start();
        if (shift) Hold(30, key, KeyCode.LeftShift);
        else Hold(30, key);
        // A precision of 1 compares to one decimal place.
        Assert.Equal(x, Pos.x, 1);
        Assert.Equal(z, Pos.z, 1);
    }

    [Fact]
    public void Turning_QAndETurn30DegreesPerPress_MouseLooks()
    {
        // Each press of E or Q turns 30 degrees however long it is held, so 10 frames of E give
        // 30. Then E, Q, E give 30 + 30 - 30 + 30 = 60.
        Start();
        Hold(10, KeyCode.E);
        Assert.Equal(30f, player.transform.eulerAngles.y, 2);
        Hold(5, KeyCode.E);
        Hold(5, KeyCode.Q);
        Hold(5, KeyCode.E);
        Assert.Equal(60f, player.transform.eulerAngles.y, 2);
        // Mouse X of 2 for 10 frames adds 20 degrees of yaw, reaching 80. Mouse Y of 1 pitches the
        // camera to 350, which is -10.
        Host.SetAxis("Mouse X", 2f);
        Host.SetAxis("Mouse Y", 1f);
        Host.Step(10);
        Assert.Equal(80f, player.transform.eulerAngles.y, 2);
        Assert.Equal(350f, player.mainCamera.transform.localEulerAngles.x, 2);
        Host.SetAxis("Mouse X", 0f);
        Host.SetAxis("Mouse Y", 0f);
        Hold(30, KeyCode.W);
        // Walking after the turn follows the facing: atan2(x, z) in degrees gives the yaw of 80,
        // checked to whole degrees.
        Assert.Equal(80.0, System.Math.Atan2(Pos.x, Pos.z) * 180 / System.Math.PI, 0);
    }

    [Fact]
    public void LockedInput_NothingMovesTurnsOrJumps()
    {
        Start();
        // AddRock locks input. While it is locked, W, E, Space and the mouse all have no effect,
        // so position and yaw stay at zero. After RemoveRock the same walk works as in the first
        // test.
        InputManager.instance.AddRock();
        Host.SetAxis("Mouse X", 3f);
        Hold(30, KeyCode.W, KeyCode.E, KeyCode.Space);
        Assert.Equal(Vector3.zero, Pos);
        Assert.Equal(0f, player.transform.eulerAngles.y, 3);
        InputManager.instance.RemoveRock();
        Host.SetAxis("Mouse X", 0f);
        Hold(30, KeyCode.W);
        Assert.InRange(Pos.z, 1.9f, 2.1f);
    }

    [Fact]
    public void ForceMove_GoesTowardTheTargetUntilNearOrOutOfTime()
    {
        Start();
        // After 31 frames the player has covered about 1 unit toward z 3. After 120 more frames it
        // stops between 2.8 and 3.
        player.ForceMove(new Vector3(0, 0, 3), 2f, 10f);
        Host.Step(31);
        Assert.InRange(Pos.z, 0.9f, 1.1f);
        Host.Step(120);
        Assert.InRange(Pos.z, 2.8f, 3f);
        // The second target is far behind at z -20 with a third argument of 0.5. The player only
        // gets back to about z 2, so this move ends before reaching its target.
        player.ForceMove(new Vector3(0, 0, -20), 2f, 0.5f);
        Host.Step(120);
        Assert.InRange(Pos.z, 1.8f, 2.1f);
    }

    [Theory]
    [InlineData(10f, true)]
    [InlineData(4f, false)]
    public void ShakeGround_ShakesTheViewInRangeThenSettles(float range, bool shakes)
    {
        Start();
        // The quake source lies 5 units from the origin, since (3, 4) has length 5. With a range
        // of 10 the view shakes by more than 0.1; with a range of 4 it does not.
        var source = Box("Quake", new Vector3(3, 0, 4), 0).transform;
        player.ShakeGround(source, 10f, 0.5f, range);
        float most = 0;
        for (int i = 0; i < 30; i++)
        {
            Host.Step(1);
            most = System.Math.Max(most, Mathf.Abs(player.OffsetObj.transform.localPosition.y));
        }
        // After the 30 sampled frames and 60 more, OffsetObj must be back at exactly zero in both
        // cases.
        Host.Step(60);
        Assert.Equal(shakes, most > 0.1f);
        Assert.Equal(Vector3.zero, player.OffsetObj.transform.localPosition);
    }

    // ---- jump and gravity ----

    float Jump(int pressAgainAt = -1)
    {
        // Taps Space for 2 frames, then samples the height for 90 frames and returns the highest y
        // seen. With pressAgainAt set, Space is pressed again on that sample and released 5
        // samples later, while the player is still airborne; the default of -1 never matches i.
        float top = 0;
        Host.Press(KeyCode.Space);
        Host.Step(2);
        Host.Release(KeyCode.Space);
        for (int i = 0; i < 90; i++)
        {
            if (i == pressAgainAt) Host.Press(KeyCode.Space);
            if (i == pressAgainAt + 5) Host.Release(KeyCode.Space);
            Host.Step(1);
            top = System.Math.Max(top, Pos.y);
        }
        return top;
    }

    [Fact]
    public void SpaceJumpsAndThePlayerLandsAgain()
    {
        Start();
        float top = Jump();
        // The peak lies between 1 and 1.5, and 90 frames are enough to land back at y 0.
        Assert.InRange(top, 1.0f, 1.5f);
        Assert.Equal(0f, Pos.y, 4);
    }

    [Fact]
    public void Jump_NoSecondJumpInTheAir()
    {
        Start();
        float single = Jump();
        // A second press 15 frames into the jump must not lift the player higher, so both peaks
        // match to two decimals.
        float pressedInAir = Jump(pressAgainAt: 15);
        Assert.Equal(single, pressedInAir, 2);
        Assert.Equal(0f, Pos.y, 4);
    }

    // ---- grab and VR position ----

    [Fact]
    public void GrabHoldsThePlayerAtTheGrabberAndReleaseLetsItFall()
    {
        Start();
        var hand = new GameObject("Grabber");
        hand.transform.SetParent(GameScene.instance.transform);
        hand.transform.position = new Vector3(0, 3, 0);
        // Parenting the player to the hand and then calling TakeGrab makes it follow the hand.
        // After 30 frames it is still at height 3 with no fall, and moving the hand moves the
        // player within one frame.
        player.transform.SetParent(hand.transform);
        player.TakeGrab();
        Host.Step(30);
        Assert.Equal(new Vector3(0, 3, 0), Pos);
        hand.transform.position = new Vector3(2, 3, 0);
        Host.Step(1);
        Assert.Equal(new Vector3(2, 3, 0), Pos);

        // Unparenting and ResetGrab let gravity act again, and 90 frames bring the player down to
        // y 0 at the x it was carried to.
        player.transform.SetParent(GameScene.instance.transform);
        player.ResetGrab();
        Host.Step(90);
        Assert.Equal(new Vector3(2, 0, 0), Pos);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TabResetsTheVRPositionUnderTheCamera_OnlyWithAHeadset(bool vr)
    {
        Start();
        Transform cam = player.mainCamera.transform;
        // The camera sits 0.4 to the side and 0.3 forward inside the rig and is yawed 40 degrees.
        // With a headset, Tab moves PositionOffset by the negated horizontal offset (-0.4, 0,
        // -0.3), leaving out the 1.6 height, and turns Offset to 360 - 40 = 320. Without a headset
        // both stay at zero.
        cam.localPosition = new Vector3(0.4f, 1.6f, 0.3f);
        cam.localRotation = Quaternion.Euler(0, 40, 0);
        InputManager.isVR = vr;
        Hold(2, KeyCode.Tab);
        // isVR is static, so it is set back to false straight away to keep it out of the
        // assertions and of later tests.
        InputManager.isVR = false;
        Assert.Equal(vr ? new Vector3(-0.4f, 0, -0.3f) : Vector3.zero, Part("PositionOffset").localPosition);
        Assert.Equal(vr ? 320f : 0f, Part("Offset").localEulerAngles.y, 2);
    }

    [Fact]
    public void VrLock_RecentresEveryFrameOnlyWhileGrabbedAndLocked()
    {
        Start();
        var npc = new GameObject("Npc").AddComponent<CharacterBase>();
        Host.Step(1);
        Transform cam = player.mainCamera.transform, offset = Part("PositionOffset");
        InputManager.isVR = true;
        // While locked but not grabbed, the offset stays at zero. Once grabbed, it recentres under
        // the camera at x 0.5, giving -0.5.
        npc.Call_C("vrLock()", "p");
        cam.localPosition = new Vector3(0.5f, 1.6f, 0);
        Host.Step(2);
        Vector3 notGrabbed = offset.localPosition;
        player.TakeGrab();
        Host.Step(2);
        Vector3 grabbed = offset.localPosition;
        npc.Call_C("vrUnlock()", "p");
        // After vrUnlock() the camera moves to 0.2, but the offset keeps -0.5, which shows
        // recentring has stopped.
        cam.localPosition = new Vector3(0.2f, 1.6f, 0);
        Host.Step(2);
        InputManager.isVR = false;
        Assert.Equal(Vector3.zero, notGrabbed);
        Assert.Equal(new Vector3(-0.5f, 0, 0), grabbed);
        Assert.Equal(grabbed, offset.localPosition);
    }

    [Fact]
    public void StillHandSwitchesToTheCameraRaycaster_MovingHandSwitchesBack()
    {
        Start();
        GameObject hand = Part("HandRaycaster").gameObject, camera = Part("CameraRaycaster").gameObject;
        // At start the camera raycaster is active and the hand raycaster is hidden.
        Assert.False(hand.activeSelf);
        Assert.True(camera.activeSelf);
        // Moving RightHand by 0.1 switches to the hand raycaster on the next frame. After 70
        // frames with the hand still, it switches back.
        Part("RightHand").localPosition += new Vector3(0, 0.1f, 0);
        Host.Step(1);
        Assert.True(hand.activeSelf);
        Assert.False(camera.activeSelf);
        Host.Step(70);
        Assert.False(hand.activeSelf);
        Assert.True(camera.activeSelf);
    }

    // ---- death ----

    [Fact]
    public void DeathBlacksOutRedPlaysBornBreakAndReloadsTheWorld()
    {
        Start();
        GameScene before = GameScene.instance;
        player.transform.position = new Vector3(3, 0, 3);
        // One point of damage is fatal here. Within 3 frames the fade image is shown in red and
        // the bornBreak one-shot has played. After 150 more frames a new GameScene replaces the
        // old one, with the player back at the origin and HP 1.
        player.AddDamage(1f, Vector3.zero);
        Host.Step(3);
        Assert.True(Scenes.whiteOut.isActiveAndEnabled);
        Assert.Equal(1f, Scenes.whiteOut.color.r, 2);
        Assert.Contains(AudioManager.Instance.SEObj.playedOneShots, s => s.clip.name == "bornBreak");
        Host.Step(150);
        Assert.NotSame(before, GameScene.instance);
        Assert.Equal(Vector3.zero, GameScene.instance.player.transform.position);
        Assert.Equal(1f, GameScene.instance.player.HP);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ImmortalPlayer_IsRevivedInTheSameWorld_AndRespawnsWhenAllowed(bool canRespawn)
    {
        Start();
        GameScene before = GameScene.instance;
        // With immortal set, the same damage does not reload the world. The scene object stays the
        // same, HP returns to 1 and the flag is cleared within 200 frames.
        player.immortal = true;
        player.canRespawn = canRespawn;
        player.transform.position = new Vector3(2, 0, -3);
        player.AddDamage(1f, Vector3.zero);
        Host.Step(200);
        Assert.Same(before, GameScene.instance);
        Assert.Equal(1f, player.HP);
        Assert.False(player.immortal);
        // The player ends at (5, 0, 5) when respawn is allowed and stays where it was otherwise.
        // 130 more frames end the fade.
        Assert.Equal(canRespawn ? new Vector3(5, 0, 5) : new Vector3(2, 0, -3), Pos);
        Host.Step(130);
        Assert.False(Scenes.whiteOut.isActiveAndEnabled);
    }

    // ---- ray receivers ----

    Animator Receiver(RayRaceiver.Timing timing, RayRaceiver.ParamType type, string value, int layer = 13)
    {
        // Places the box 4 units ahead at height 1.6, in line with the start camera. It sets the
        // RayRaceiver's fields by name through Scenes.Set: the animator, the parameter Hover, its
        // type, its value as text, the timing and a 0.5 s stay.
        GameObject go = Box("Sign", new Vector3(0, 1.6f, 4), layer);
        var animator = go.AddComponent<Animator>();
        var r = go.AddComponent<RayRaceiver>();
        Scenes.Set(r, "targetAnimator", animator);
        Scenes.Set(r, "paramName", "Hover");
        Scenes.Set(r, "paramType", type);
        Scenes.Set(r, "param", value);
        Scenes.Set(r, "timing", timing);
        Scenes.Set(r, "stayDuratyion", 0.5f);
        return animator;
    }

    [Fact]
    public void LookingAtALayer13ReceiverSetsItsParameter()
    {
        Start();
        // With OnEnter and a bool parameter, Hover is true within 2 frames of looking at the box.
        Animator a = Receiver(RayRaceiver.Timing.OnEnter, RayRaceiver.ParamType.boolType, "true");
        Host.Step(2);
        Assert.True(a.GetBool("Hover"));
    }

    [Theory]
    [InlineData(RayRaceiver.Timing.OnStay, RayRaceiver.ParamType.floatType, 13, 0f, 1.5f, 1.5f)]
    [InlineData(RayRaceiver.Timing.OnExit, RayRaceiver.ParamType.intType, 13, 0f, 0f, 3f)]
    [InlineData(RayRaceiver.Timing.OnEnter, RayRaceiver.ParamType.intType, 3, 0f, 0f, 0f)]
    public void RayReceiver_Timings(RayRaceiver.Timing timing, RayRaceiver.ParamType type, int layer, float at20, float at45, float afterLookingAway)
    {
        Start();
        string value = type == RayRaceiver.ParamType.floatType ? "1.5" : "3";
        Animator a = Receiver(timing, type, value, layer);
        float Read() => type == RayRaceiver.ParamType.floatType ? a.GetFloat("Hover") : a.GetInteger("Hover");
        Host.Step(20);
        Assert.Equal(at20, Read());
        Host.Step(25);
        Assert.Equal(at45, Read());
        Hold(1, KeyCode.E);
        // For 50 frames after the turn, the value must stay as it was at 45 frames; it may only
        // change in the following 20.
        Host.Step(50);
        Assert.Equal(at45, Read());
        Host.Step(20);
        Assert.Equal(afterLookingAway, Read());
    }

    [Fact]
    public void RayReceiver_StayCountsOneLookNotSeparateOnes()
    {
        Start();
        // The looks last 20 frames and then 18, which is 38 frames in total, but the latest look
        // alone is too short for the stay, so the value is still 0.
        Animator a = Receiver(RayRaceiver.Timing.OnStay, RayRaceiver.ParamType.floatType, "1.5");
        Host.Step(20);
        Hold(1, KeyCode.E);
        Host.Step(70);   // more than a second away: it has left
        Hold(1, KeyCode.Q);
        Host.Step(18);
        Assert.Equal(0f, a.GetFloat("Hover"));
    }

    // ---- VR pointer ----

    [Fact]
    public void PointerShowsOnAUIButtonAndGrabReleaseClicksIt()
    {
        Start();
        // A Button on layer 5 sits 3 ahead, so its unit collider's front face is at z 2.5. Holding
        // Return shows the pointer, the first child of CameraRaycaster, at that face. The click
        // fires only on release.
        GameObject target = Box("OK", new Vector3(0, 1.6f, 3), 5);
        int clicks = 0;
        target.AddComponent<Button>().onClick.AddListener(() => clicks++);
        Host.Press(KeyCode.Return);
        Host.Step(3);
        Transform pointer = Part("CameraRaycaster").GetChild(0);
        Assert.True(pointer.gameObject.activeSelf);
        Assert.Equal(new Vector3(0, 1.6f, 2.5f), pointer.position);
        Assert.Equal(0, clicks);
        Host.Release(KeyCode.Return);
        Host.Step(2);
        Assert.Equal(1, clicks);

        Host.Press(KeyCode.Return);
        Hold(1, KeyCode.E);   // pointing away from the button, then releasing: nothing is clicked
        Host.Release(KeyCode.Return);
        Host.Step(2);
        Assert.Equal(1, clicks);
    }

    class ClickProbe : MonoBehaviour
    {
        public string seen = "";
        /// <summary>
        /// Appends C on a frame where Click is reported, U where ClickUP is, and a dot on every
        /// frame, so the string is a frame-by-frame trace.
        /// </summary>
        void Update() => seen += (InputManager.instance.AskInput(InputManager.InputType.Click) ? "C" : "") + (InputManager.instance.AskInput(InputManager.InputType.ClickUP) ? "U" : "") + ".";
    }

    [Fact]
    public void ClickIsOnlyTheFrameOfThePressAndClickUpOnlyTheFrameOfTheRelease()
    {
        Start();
        var probe = new GameObject("probe").AddComponent<ClickProbe>();
        Host.Step();
        Hold(3, KeyCode.Return);
        Host.Step();
        // One idle frame gives ".". The three held frames give "C.", "." and ".". The frame after
        // the release gives "U.", and the last step gives ".".
        Assert.Equal(".C...U..", probe.seen);
    }

    [Theory]
    [InlineData("field", 5, 3f, true, true)]
    [InlineData("talk", 11, 3f, false, true)]
    [InlineData("far", 5, 12f, false, false)]
    public void Pointer_SelectsFieldsClicksTalkWindowsIgnoresFarUI(string kind, int layer, float distance, bool pointerShown, bool used)
    {
        Start();
        // An InputField on layer 5 at 3 units shows the pointer and gets focus. A Button on layer
        // 11 is clicked without showing the pointer. A Button 12 units away is neither pointed at
        // nor used.
        GameObject target = Box(kind, new Vector3(0, 1.6f, distance), layer);
        int clicks = 0;
        InputField field = kind == "field" ? target.AddComponent<InputField>() : null;
        if (field == null) target.AddComponent<Button>().onClick.AddListener(() => clicks++);
        Hold(3, KeyCode.Return);
        Assert.Equal(pointerShown, Part("CameraRaycaster").GetChild(0).gameObject.activeSelf);
        // For a field, "used" means it has focus; otherwise it means exactly one click.
        Assert.Equal(used, field != null ? field.isFocused : clicks == 1);
    }
}
