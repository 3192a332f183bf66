/*
 * Tests the Esc menu in the example world of slot 1: opening and closing it, the input lock and
 * the cursor, one window at a time, the SE volume bar and the game-end dialog. Esc presses Escape
 * for one frame and then waits out the menu's own timer, and OpenMenu opens the menu and can click
 * a button by name. Scenes.OpenWindows lists the open windows by name, which most assertions
 * compare.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The menu the player summons with Esc, its Options and Game end, on the worlds of example/Scenes.cs.
public class MenuTests : TestBase
{
    // Esc held for one frame, then the frames for the menu's own timer.
    internal static void Esc()
    {
        // The key is held for exactly one step and then released, so a single press is seen.
        Host.Press(KeyCode.Escape);
        Host.Step();
        Host.Release(KeyCode.Escape);
        Host.Step(15);
    }

    // The world of slot 1 with the menu open and, when given, one of its buttons clicked.
    internal static void OpenMenu(string button = null)
    {
        Scenes.Start("JA_JP");
        Esc();
        // Click returns whether a button with that name was found, and a missing button fails
        // here.
        if (button != null) Assert.True(Scenes.Click(button));
        Host.Step();
    }

    static List<string> Windows => Scenes.OpenWindows();

    [Fact]
    public void EscOpensTheMenuOnThePlayerCanvasAndLocksInput_EscAndCloseCloseIt()
    {
        Scenes.Start("JA_JP");
        Esc();
        Assert.NotNull(GameScene.instance.player.canvas.GetComponentInChildren<Menu>());
        Assert.True(InputManager.instance.GetIsRock());
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        // A second Esc closes the menu, unlocks input and hides the cursor again.
        Esc();
        Assert.Empty(Windows);
        Assert.False(InputManager.instance.GetIsRock());
        Assert.False(Cursor.visible);

        // A third Esc reopens the menu, so "Close" can be checked as the other way of closing it.
        Esc();
        Assert.True(Scenes.Click("Close"));
        Host.Step();
        Assert.Empty(Windows);
        Assert.False(InputManager.instance.GetIsRock());
    }

    [Fact]
    public void MenuButtons_OpenOneWindowAtATime()
    {
        OpenMenu("Option");
        Assert.Equal(new[] { "Menu", "OptionWindow" }, Windows);
        Scenes.Click("SaveLoad");
        Host.Step();
        Assert.Equal(new[] { "Menu", "SaveDataWindow" }, Windows);
        Scenes.Click("GameEnd");
        Host.Step();
        Assert.Equal(new[] { "Menu", "By2Dialog" }, Windows);
    }

    [Fact]
    public void VolumeBarPlusAndMinusSetTheSEVolume()
    {
        OpenMenu("Option");
        // One Plus moves "se" from 0.5 to 0.6 and two Minus clicks bring it to 0.4, a step of 0.1;
        // the saved user value and AudioManager's volume must agree.
        Scenes.Click("Plus");
        Assert.Equal("0.6", PlayerData.Instance.GetFromUser("se"));
        Assert.Equal(0.6f, AudioManager.Instance.seVolume);
        Scenes.Click("Minus");
        Scenes.Click("Minus");
        Assert.Equal("0.4", PlayerData.Instance.GetFromUser("se"));
        Assert.Equal(0.4f, AudioManager.Instance.seVolume);
    }

    [Theory]
    [InlineData("Plus", 10, "1")]
    [InlineData("Minus", 10, "0")]
    public void VolumeBar_StopsAtItsEndsAndLightsOneImagePerStep(string button, int clicks, string se)
    {
        OpenMenu("Option");
        // Ten clicks take the volume past either end, so it must stay at "1" or "0".
        for (int i = 0; i < clicks; i++) Scenes.Click(button);
        Assert.Equal(se, PlayerData.Instance.GetFromUser("se"));
        Image[] images = Scenes.FindButton("Plus").transform.parent.GetComponentsInChildren<Image>();
        // The bar's images are found as siblings of the Plus button, and one "On" sprite per 0.1
        // step gives 10 at full volume and 0 at none.
        Assert.Equal(se == "1" ? 10 : 0, System.Array.FindAll(images, i => i.sprite.name == "On").Length);
        Assert.True(Scenes.Click("Back"));
        Host.Step();
        Assert.Equal(new[] { "Menu" }, Windows);
    }

    [Fact]
    public void GameEndShowsTheDialogWithMasterTexts_NoClosesYesQuits()
    {
        OpenMenu("GameEnd");
        By2Dialog dialog = Scenes.root.GetComponentInChildren<By2Dialog>();
        Assert.Equal("ゲーム終了", dialog.titleText.text);
        Assert.Equal("ゲームを終了しますか？", dialog.messageText.text);
        Assert.Equal("はい", dialog.yesText.text);
        Assert.Equal("いいえ", dialog.noText.text);

        Scenes.Click("No");
        Host.Step();
        Assert.Equal(new[] { "Menu" }, Windows);
        Assert.False(Host.quitRequested);

        // GameEnd reopens the dialog after No, and Yes must set Host.quitRequested.
        Scenes.Click("GameEnd");
        Scenes.Click("Yes");
        Assert.True(Host.quitRequested);
    }
}
