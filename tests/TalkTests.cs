/*
 * Drives mob talk, conductor priority and dialogs through the running game scene, then checks the
 * windows, animator parameters, input lock and player data that result. Mob starts the scene if
 * needed, places a mob beside the player and points its conductor at the talk controller, whose
 * children the Windows helper searches. The animator's GoNext and Face values and the input lock
 * are what show that a talk has finished and control has come back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TalkTests : TestBase
{
    // World 1 of save slot 1 and a mob of the example's prefab 1 m ahead of the player, x m to his right.
    internal static MobCharacters Mob(float x = 1)
    {
        // The scene is started only when no GameScene instance exists, so a second Mob call in the
        // same test adds its mob to the same world.
        if (GameScene.instance == null) Scenes.Start("JA_JP");
        var mob = Object.Instantiate(Scenes.mobPrefab, GameScene.instance.transform).GetComponent<MobCharacters>();
        mob.transform.position = GameScene.instance.player.transform.position + new Vector3(x, 0, 1);
        // The tests look for spawned windows and dialogs under this transform.
        mob.conductor.talkEvent = Talks;
        Host.Step();
        return mob;
    }

    static Transform Talks => TalkEventController.instance.transform;
    static bool Locked => InputManager.instance.GetIsRock();
    static TextWindow[] Windows() => Talks.GetComponentsInChildren<TextWindow>();

    [Fact]
    public void AMobTalksInWindowsThatAClickShowsWholeAndTheNextEnds()
    {
        MobCharacters mob = Mob();
        Animator anim = mob.GetComponent<Animator>();
        var idle = mob.gameObject.AddComponent<IdleControl>();
        idle.faceMesh = mob.gameObject.AddComponent<SkinnedMeshRenderer>();
        // Range(10, 8) gives lip-sync indices 10 to 17, so the weight checked on index 14 below is
        // one of them.
        idle.LipsyncKeys = Enumerable.Range(10, 8).ToList();
        // Both eye fields share one empty list, so no eye blend shape index is supplied.
        idle.eyesBlendShapeL = idle.eyesBlendShapeR = new List<int>();
        Host.Step();

        mob.Call_C("startMobTalk(1)", "talk"); // a morning talk
        // After ten steps the text is still being typed: the check below expects a proper prefix
        // of the line, not the whole line.
        Host.Step(10);
        TextWindow window = Windows().Single();
        const string line = "おはよう、いい朝ですね。";
        Assert.Equal("mob", window.nameText.text); // "self"
        Assert.True(line.StartsWith(window.messageText.text) && line != window.messageText.text);
        // The window sits exactly at the mob's child named TalkPosition.
        Assert.Equal(mob.GetComponentsInChildren<Transform>().First(t => t.name == "TalkPosition").position, window.transform.position);
        Assert.Equal(1, anim.GetInteger("Face"));
        Assert.True(idle.faceMesh.GetBlendShapeWeight(14) > 0); // "o"

        // The first click fills in the whole line in the same window. The second closes it and
        // opens the player's reply, with GoNext still false.
        window.button.onClick.Invoke();
        Host.Step();
        Assert.Equal(line, Windows().Single().messageText.text);
        window.button.onClick.Invoke();
        Host.Step();
        TextWindow reply = Windows().Single();
        Assert.Equal(("PlayerTalkWindow(Clone)", false), (reply.name, anim.GetBool("GoNext")));
        // The [player] placeholder must not appear literally in any of the reply's texts.
        Assert.DoesNotContain(reply.GetComponentsInChildren<Text>(), t => t.text == "[player]");
        // Two clicks on the reply leave no window, set GoNext and reset Face to 0.
        reply.button.onClick.Invoke();
        reply.button.onClick.Invoke();
        Host.Step();
        Assert.Empty(Windows());
        Assert.Equal((true, 0), (anim.GetBool("GoNext"), anim.GetInteger("Face")));
    }

    [Fact]
    public void OneConductorTalksAtATimeUnlessAHigherPriorityComes()
    {
        // Mobs at x = 1 and x = -1 give two separate conductors.
        EventConductor a = Mob(1).conductor, b = Mob(-1).conductor;
        TalkEventController talk = TalkEventController.instance;
        Assert.True(talk.Apply(a, 0) && talk.Apply(a, 0)); // the holder again
        // b is refused at the equal priority 0. At 1 it takes over, and a is then refused at 1
        // because a tie does not displace the holder.
        Assert.False(talk.Apply(b, 0));
        Assert.True(talk.Apply(b, 1));
        Assert.False(talk.Apply(a, 1));
        talk.down(a); // not the holder
        // a is still refused because b holds at priority 1, and releasing b frees the controller.
        Assert.False(talk.Apply(a, 0));
        talk.down(b);

        a.talkForMob(55020001, 0.5f, a.transform, true, true); // ends by itself
        b.talkForMob(55020001, 1f, b.transform); // rejected
        Host.Step();
        // The refused talk opens no window and sets b's GoNext at once.
        Assert.Equal((1, true), (Windows().Length, b.GetComponent<Animator>().GetBool("GoNext")));
        b.priority = 1;
        // Raising b's priority lets the same talk take over while a's window stays open, so two
        // windows show.
        b.talkForMob(55020001, 1f, b.transform);
        Host.Step();
        Assert.Equal(2, Windows().Length);
        Host.Step(30);
        // After 30 more steps a's self-ending talk has closed and set a's GoNext, while b's window
        // remains.
        Assert.Equal((1, true), (Windows().Length, a.GetComponent<Animator>().GetBool("GoNext")));
        b.TalkCancelled();
        Host.Step();
        // Cancelling b closes its window, sets its GoNext and frees the controller, so a can apply
        // again at priority 0.
        Assert.Equal((0, true, true), (Windows().Length, b.GetComponent<Animator>().GetBool("GoNext"), talk.Apply(a, 0)));
    }

    [Fact]
    public void ADialogButtonSetsItsParameterGoesOnAndUnlocksInput()
    {
        MobCharacters mob = Mob();
        Animator anim = mob.GetComponent<Animator>();
        // Each button key maps to an animator command string. The second button carries answer/2,
        // which the click below turns into the integer answer = 2.
        mob.showDialog("2001", new Dictionary<string, string> { { "2002", "answer/1" }, { "2003", "answer/2" } });
        Host.Step();
        DialogBase dialog = Talks.GetComponentInChildren<DialogBase>();
        Button[] buttons = dialog.buttonRoot.GetComponentsInChildren<Button>();
        Assert.Equal("ついていく？", dialog.messageText.text);
        Assert.Equal(new[] { "はい", "いいえ" }, buttons.Select(x => x.GetComponentInChildren<Text>().text));
        // While the dialog is open, input is locked and GoNext stays false.
        Assert.Equal((true, false), (Locked, anim.GetBool("GoNext")));

        buttons[1].onClick.Invoke();
        Host.Step();
        Assert.Equal((2, true, false), (anim.GetInteger("answer"), anim.GetBool("GoNext"), Locked));
        Assert.Null(Talks.GetComponentInChildren<DialogBase>());
    }

    [Theory]
    [InlineData(false, "Sora")]
    [InlineData(true, null)] // flag 1: the name is kept
    public void TheNameInputBecomesThePlayersName(bool flag1, string expected)
    {
        MobCharacters mob = Mob();
        // Flag 1 decides whether the typed name is stored. With false the name is stored as Sora.
        // With true PlayerName stays null.
        PlayerData.Instance.WriteToFlags(1, flag1);
        mob.showNameInputDialog("2004");
        Host.Step();
        InputDialog dialog = Talks.GetComponentInChildren<InputDialog>();
        Assert.Equal(("あなたの名前は？", true), (dialog.messageText.text, Locked));
        dialog.inputField.text = "Sora";
        dialog.okButton.onClick.Invoke();
        Host.Step();

        // In both cases the OK click sets GoNext and unlocks input.
        Assert.Equal((expected, true, false), (PlayerData.Instance.GetFromUser("PlayerName"), mob.GetComponent<Animator>().GetBool("GoNext"), Locked));
    }
}
