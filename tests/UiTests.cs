/*
 * Tests the keyboard-driven choice cursor with its modes, cancel and nesting, then the audio
 * manager's volumes and timing, screen fades, canvas scaling and the FPS text. Root builds the
 * scene root and a fresh Ear, which logs every message that choices, receptors and cancel targets
 * send to it by method name. Choices wires a controller's button lists, pointer and vector targets
 * to that Ear, so tests read Ear.heard and decode the pointer position with At. Tap steps 15 times
 * before each press, holds the key for the given number of steps and then calls ReleaseAll.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mode = ChoicesController.mode;

public class UiTests : TestBase
{
    /// <summary>
    /// Message targets by name: Heard for selections and cancels, Vec for direction vectors and
    /// Enter for enter. Each appends to heard in the order it arrives.
    /// </summary>
    class Ear : MonoBehaviour // hears what the choices send
    {
        public List<object> heard = new List<object>();
        void Heard() => heard.Add("heard");
        void Vec(Vector2 v) => heard.Add(v);
        void Enter() => heard.Add("enter");
    }

    /// <summary>
    /// Static so the helpers can reach it without a parameter. Root replaces it, so tests that
    /// build choices must call Root first.
    /// </summary>
    static Ear ear;

    static AudioManager Root()
    {
        Scenes.BuildRoot("JA_JP");
        Host.Step();
        ear = new GameObject("ear").AddComponent<Ear>();
        return AudioManager.Instance;
    }

    // Lists of 3 buttons named list+index at (list, -index), the given ones inactive; activated.
    static ChoicesController Choices(Mode mode, int lists, params string[] inactive)
    {
        var c = new GameObject("choices").AddComponent<ChoicesController>();
        (c.choiceMode, c.pointer, c.VectorActionTarget) = (mode, new GameObject("pointer"), ear.gameObject);
        (c.vectorActionMethodName, c.vectorEnterMethodName) = ("Vec", "Enter");
        // Buttons are named list index then button index, so "02" is button 2 of list 0.
        c.buttonsList = Enumerable.Range(0, lists).Select(i =>
        {
            var list = new GameObject("list").AddComponent<ChoiceTargetList>();
            (list.Target, list.MethodName) = (ear.gameObject, "Heard");
            list.buttons = Enumerable.Range(0, 3).Select(j => new GameObject(i + "" + j).AddComponent<Button>()).ToList();
            // Setting x to the list index and y to minus the button index lets At rebuild the
            // name: button 2 of list 0 sits at (0, -2) and reads "02".
            list.buttons.ForEach(b => b.transform.position = new Vector3(i, -list.buttons.IndexOf(b), 0));
            // Names are matched exactly, so "01" disables only the middle button of list 0.
            list.buttons.ForEach(b => b.gameObject.SetActive(!inactive.Contains(b.name)));
            return list;
        }).ToList();
        Host.Step();
        c.Activate();
        return c;
    }

    static void Tap(KeyCode key, string axis = null, int hold = 1)
    {
        Host.Step(15);
        if (axis != null) Host.SetAxis(axis, -1);
        Host.Press(key);
        Host.Step(hold);
        Host.ReleaseAll();
    }

    /// <summary>
    /// Reads "off" while the pointer is hidden. Otherwise it joins x with minus y, so a pointer at
    /// (2, -2) gives "22".
    /// </summary>
    static string At(ChoicesController c) => c.pointer.activeSelf ? $"{c.pointer.transform.position.x}{(int)-c.pointer.transform.position.y}" : "off";

    [Fact]
    public void ArrowsMoveTheCursorOverActiveButtonsAndZClicks()
    {
        AudioManager audio = Root();
        // Button 01 is inactive, so moving down from 00 skips it and lands on 02.
        ChoicesController c = Choices(Mode.vertical, 1, "01");
        Button last = c.buttonsList[0].buttons[2];
        var receptor = last.gameObject.AddComponent<ChoiceReceptor>();
        (receptor.Target, receptor.MethodName) = (ear.gameObject, "Heard");
        int clicks = 0;
        last.onClick.AddListener(() => clicks++);

        Tap(KeyCode.DownArrow, hold: 10); // one move each 0.2 s
        // Reaching 02 makes its receptor send Heard once and plays the choice SE at volume scale
        // 0.25.
        Assert.Equal(("02", "heard"), (At(c), ear.heard.Single()));
        Assert.Equal(("choice", 0.25f), (audio.SEObj.playedOneShots.Single().clip.name, audio.SEObj.playedOneShots[0].volumeScale));
        // Z clicks the button under the cursor, which fires its onClick listener.
        Tap(KeyCode.Z);
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void ListsAndVectorsFollowTheMode()
    {
        Root();
        // Three horizontal lists: list 1 is fully inactive and list 2 keeps only 21 and 22.
        ChoicesController c = Choices(Mode.horizontal, 3, "10", "11", "12", "20");
        Tap(KeyCode.RightArrow); // list 1 has no active button
        Assert.Equal("22", At(c));
        Tap(KeyCode.None, "Vertical"); // down: the next list, round to the first
        // Down from list 2 wraps to list 0 at 02, and two selections have been heard.
        Assert.Equal(("02", 2), (At(c), ear.heard.Count));

        // In simpleAndVector mode, down moves within the list from 00 to 01, left sends
        // Vector2.left and Fire1 sends enter.
        c = Choices(Mode.simpleAndVector, 1);
        ear.heard.Clear();
        Tap(KeyCode.None, "Vertical");
        Assert.Equal("01", At(c));
        Tap(KeyCode.LeftArrow);
        Host.SetAxis("Fire1", 1);
        Host.Step(15);
        c.choiceMode = Mode.vector;
        // With the pointer removed and vector mode set, Jump still succeeds, and up sends
        // Vector2.up after the earlier entries.
        c.pointer = null;
        c.Jump(0, 0, 0); // a vector controller needs no pointer
        Tap(KeyCode.UpArrow);
        Assert.Equal(new object[] { Vector2.left, "enter", Vector2.up }, ear.heard);
    }

    [Fact]
    public void CancelGoesBackAndOneControllerIsActiveAtATime()
    {
        Root();
        // Only the controller activated last shows its pointer, so menu reads off.
        ChoicesController menu = Choices(Mode.vertical, 1), sub = Choices(Mode.vertical, 1);
        Assert.Equal(("off", "00"), (At(menu), At(sub)));
        (sub.preSelf, sub.OnCanselTarget, sub.OnCanselMethodName) = (menu, ear.gameObject, "Heard");
        // X on sub calls its cancel target and hands the cursor back to preSelf (menu) at 00.
        Tap(KeyCode.X);
        Assert.Equal(("00", "off", 1), (At(menu), At(sub), ear.heard.Count));

        // Because menu's first button has its own ChoicesController, enter on it activates that
        // controller and hides menu's pointer.
        var inner = menu.buttonsList[0].buttons[0].gameObject.AddComponent<ChoicesController>();
        (inner.buttonsList, inner.pointer) = (sub.buttonsList, new GameObject("inner pointer"));
        Tap(KeyCode.KeypadEnter); // a button with its own choices opens them
        Assert.Equal(("off", "00"), (At(menu), At(inner)));

        sub.Activate();
        (sub.preSelf, sub.canEscape, sub.onlyExitOnEscapeKey) = (null, true, true);
        Tap(KeyCode.X);
        Assert.Single(ear.heard);
        Tap(KeyCode.Escape);
        Assert.Equal(("00", 2), (At(sub), ear.heard.Count));
        // With every button inactive, any move turns the pointer off.
        sub.buttonsList[0].buttons.ForEach(b => b.gameObject.SetActive(false));
        Tap(KeyCode.RightArrow); // nothing left to choose
        Assert.Equal("off", At(sub));
    }

    [Fact]
    public void SoundsPlayAtTheSettingsVolumes()
    {
        AudioManager audio = Root();
        // Each call's volume is multiplied by the saved setting: 0.8 × 0.5 = 0.4 for the SE and
        // 0.4 × 0.5 = 0.2 for the BGM.
        PlayerData.Instance.Load(1);
        PlayerData.Instance.RegistToUser("se", "0.8");
        PlayerData.Instance.RegistToUser("bgm", "0.4");
        audio.ReloadSettings();
        // The clip is registered under sound/BGM/ plus its name, which is the path PlayBGM loads
        // here.
        Host.Register("sound/BGM/town", new AudioClip { name = "town" });

        audio.PlaySE("choice", 0.5f);
        audio.PlayBGM("town", 0.5f);

        Assert.Equal(("choice", 0.4f), (audio.SEObj.playedOneShots[0].clip.name, audio.SEObj.playedOneShots[0].volumeScale));
        Assert.Equal(("town", 0.2f, true), (audio.BGMObj.clip.name, audio.BGMObj.volume, audio.BGMObj.isPlaying));
    }

    [Fact]
    public void UniqueSoundsWaitAndMusicTogglesPausesAndFades()
    {
        AudioManager audio = Root();
        AudioSource near = ear.gameObject.AddComponent<AudioSource>();
        // Four rounds, 4 steps apart: the unique SE plays twice and the 3D one once. The 3D call
        // also sets the given source's maxDistance to 100.
        for (int i = 0; i < 4; i++, Host.Step(4)) // 0.1 s for a unique SE, 1 s for this 3D one
        {
            audio.PlaySEUnique("choice");
            audio.PlaySEUnique3D("houkai", near, 100, 1);
        }
        Assert.Equal((2, 1, 100f), (audio.SEObj.playedOneShots.Count, near.playedOneShots.Count, near.maxDistance));

        audio.bgmVolume = 1;
        foreach (string bgm in new[] { "town", "forest" }) Host.Register("sound/BGM/" + bgm, new AudioClip { name = bgm });
        // Toggling the same track twice stops it and clears CurrentBgm. ResumeBGM then plays the
        // source again.
        audio.PlayBGMToglle("town", 1);
        audio.PlayBGMToglle("town", 1);
        Assert.Equal((false, null), (audio.BGMObj.isPlaying, audio.CurrentBgm));
        audio.ResumeBGM();
        Assert.True(audio.BGMObj.isPlaying);
        audio.PauseBGM();
        audio.PlayBGM("town", 1);
        audio.FadeOutAndNext(0.5f, "forest", 0.5f);
        Host.Step(15);
        // Halfway through the 0.5 fade the volume lies between 0.3 and 0.7, down from 1.
        // Afterwards forest plays at its own 0.5 because bgmVolume is 1.
        Assert.InRange(audio.BGMObj.volume, 0.3f, 0.7f);
        Host.Step(30);
        Assert.Equal(("forest", 0.5f, true), (audio.BGMObj.clip.name, audio.BGMObj.volume, audio.BGMObj.isPlaying));
        audio.FadeOutBGM(0.2f);
        Host.Step(30);
        Assert.False(audio.BGMObj.isPlaying);
    }

    [Fact]
    public void OverlaysBlackOutAndFollowThePlayer()
    {
        // Needs the full game scene for the player and both canvases that follow it.
        Scenes.Start("JA_JP");
        OverScreenCanvas over = OverScreenCanvas.instance;
        Image fade = SceneRoot.Instance.blackOut;
        Player player = GameScene.instance.player;
        player.transform.position += new Vector3(3, 0, 0);
        Host.Step();
        // One step after the player moves 3 to the right, both canvases sit at its canvas anchor.
        Assert.Equal(player.playerCanvasPosition.position, over.transform.position);
        Assert.Equal(player.playerCanvasPosition.position, PlayerScreenCanvas.instance.transform.position);

        over.StartBlackOut(0.5f);
        Host.Step(15);
        // After 15 steps of a 0.5 black out, the image is black, active and about half opaque. By
        // 35 steps it is fully opaque.
        Assert.Equal((0f, true), (fade.color.r, fade.gameObject.activeSelf));
        Assert.InRange(fade.color.a, 0.4f, 0.6f);
        Host.Step(20);
        Assert.Equal(1f, fade.color.a);
        over.EndBlackOut(0.5f);
        Host.Step(40);
        // EndBlackOut fades the alpha to 0 and deactivates the image.
        Assert.Equal((0f, false), (fade.color.a, fade.gameObject.activeSelf));
    }

    [Fact]
    public void WhiteOutColourChangeCanvasScaleAndFps()
    {
        Root();
        (Image fade, OverScreenCanvas over) = (SceneRoot.Instance.blackOut, OverScreenCanvas.instance);
        over.StartWhiteOut(0.1f);
        Host.Step(10);
        // A white out uses the same image and ends opaque white.
        Assert.Equal(new Color(1, 1, 1, 1), fade.color);
        over.StartBlackOut(0.1f);
        over.OverColoeChange(255, 51, 0, 0.5f);
        Host.Step(40);
        // The colour change to 255, 51, 0 ends on (1, 0.2, 0), each byte divided by 255, with
        // alpha 1 kept from the black out.
        Assert.Equal(new Color(1, 0.2f, 0, 1), fade.color);

        var canvas = new GameObject("canvas").AddComponent<Canvas>().GetComponent<RectTransform>();
        // Two scalers of 40 × 20 share one canvas, the first with isFit true and the second false.
        var sizes = new[] { true, false }.Select(fit => new GameObject().AddComponent<ScaleWithCanvasSize>().Set("targetCanvas", canvas.GetComponent<Canvas>()).Set("isFit", fit).gameObject.AddComponent<RectTransform>()).ToArray();
        foreach (var s in sizes) s.sizeDelta = new Vector2(40, 20);
        var fps = sizes[0].gameObject.AddComponent<Text>();
        fps.gameObject.AddComponent<FPSChecker>().Set("text", fps);
        canvas.sizeDelta = new Vector2(200, 100);
        Host.Step();
        canvas.sizeDelta = new Vector2(400, 100);
        Host.Step();
        // Measured against the first size of 200 × 100, a 400 × 100 canvas scales the fitting one
        // per axis to 80 × 20. The other takes the smaller ratio, 1, and keeps 40 × 20.
        Assert.Equal(new[] { new Vector2(80, 20), new Vector2(40, 20) }, sizes.Select(s => s.sizeDelta));
        canvas.sizeDelta = new Vector2(100, 100);
        Host.Step();
        // At 100 × 100 the ratios are 0.5 and 1: the fitting one becomes 20 × 20, and the other
        // scales by 0.5 to 20 × 10.
        Assert.Equal(new[] { new Vector2(20, 20), new Vector2(20, 10) }, sizes.Select(s => s.sizeDelta));
        Assert.Equal("60FPS", fps.text);
    }
}
