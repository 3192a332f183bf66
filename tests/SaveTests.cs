/*
 * Exercises save slots in two ways: through the menu's SaveDataWindow and directly through
 * PlayerData.Instance. The tests check the slot texts, each slot's metadata and the raw
 * savedata.json. Some tests run the full start-up. Others build only the root scene and step it
 * once so PlayerData exists before Load. Host.Clear between two Root calls checks that a fresh
 * PlayerData reads what the earlier one wrote.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Save / load / delete through the menu's SaveDataWindow, and PlayerData's slots in savedata.json.
public class SaveTests : TestBase
{
    static PlayerData Data => PlayerData.Instance;

    /// <summary>
    /// The file is read again on each use, so an assertion sees what is on disk at that moment.
    /// </summary>
    string SaveFile => File.ReadAllText(Path.Combine(dataPath, "savedata.json"));

    /// <summary>
    /// slotTexts is zero-based, so slot num sits at num - 1.
    /// </summary>
    static string Slot(int num) => Scenes.root.GetComponentInChildren<SaveDataWindow>().slotTexts[num - 1].text;

    // The root scene alone, stepped once (PlayerData awake, AudioManager started), slot `load` loaded.
    static void Root(int load)
    {
        Scenes.RegisterPrefabs();
        Scenes.BuildRoot("JA_JP");
        Host.Step();
        Data.Load(load);
    }

    static void OpenSaveLoad()
    {
        // Esc opens the menu, SaveLoad opens the window, and one step lets the window update
        // before its texts are read.
        MenuTests.Esc();
        Scenes.Click("SaveLoad");
        Host.Step();
    }

    [Fact]
    public void SaveLoadAndDeleteASlotThroughTheSaveDataWindow()
    {
        Scenes.Start("JA_JP");
        Data.WriteToFlags(3, true);
        Data.RegistToUser("PlayerName", "Alice");
        var hero = new PlayerData.characterDataObject();
        hero.writeToParams("love", 7);
        Data.characters.Add("hero", hero);
        // After setting a flag, a name and a character parameter, the test waits 130 frames for
        // the change to world 2 to finish. Saving into the empty slot 2 then names that world in
        // the slot text and stores a play time over 2 s.
        SceneRoot.Instance.SceneChange(2);
        Host.Step(130);
        OpenSaveLoad();
        Assert.Equal("2 : データなし", Slot(2));
        Scenes.Click("Save2");
        Assert.Contains("森", Slot(2));
        Assert.True(float.Parse(Data.getMeta(2)["playTime"]) > 2f);

        Data.WriteToFlags(3, false);
        Data.RegistToUser("PlayerName", "Bob");
        // Every saved value is changed and the world is set back to 1. Loading slot 2 must then
        // close all windows and restore world 2, the flag, the name and the character.
        Data.characters.Clear();
        SceneRoot.Instance.SceneChange(1);
        Host.Step(130);
        OpenSaveLoad();
        Scenes.Click("Load2");
        Host.Step(130);
        Assert.Empty(Scenes.OpenWindows());
        Assert.Equal(2, Scenes.WorldId());
        Assert.True(Data.ReadFromFlags(3));
        Assert.Equal("Alice", Data.GetFromUser("PlayerName"));
        Assert.Equal(7, Data.characters["hero"].readFromParam("love"));

        OpenSaveLoad();
        Scenes.Click("Delete2");
        Assert.Equal("2 : データなし", Slot(2));
        Assert.Null(Data.getMeta(2));
        // Deleting the slot also removes its "2" key from the file itself.
        Assert.DoesNotContain("\"2\"", SaveFile);
    }

    [Fact]
    public void SaveDataWindow_ShowsNameWorldAndPlayTimeOfASavedSlot()
    {
        Scenes.Start("JA_JP");
        Data.RegistToUser("PlayerName", "Alice");
        OpenSaveLoad();
        Scenes.Click("Save3");   // the first save of the loaded slot
        // The pattern allows a play time of up to 0:00:09.
        Assert.Matches(@"^3 : Alice  はじまりの町  0:00:0\d$", Slot(3));
        Scenes.Click("Save2");   // the same frame: no play time counted twice
        Assert.Equal(Data.getMeta(3)["playTime"], Data.getMeta(2)["playTime"]);
    }

    [Fact]
    public void PlayerData_EmptyFileNewSlotAndExistingSlot()
    {
        Scenes.BuildRoot("JA_JP");
        Host.Step();
        Data.Save(1);   // nothing loaded yet: nothing written
        Assert.Equal("", SaveFile);
        Data.firstWorldNum = 2;
        Data.Load(2);   // an empty file: slot 2 begins in the first world
        Assert.Equal((2, "2"), (Data.DataNum, Data.GetFromUser("world")));
        Assert.Equal("true", Data.GetFromUser("jump"));
        Assert.Null(Data.getMeta(2));
        Data.WriteToFlags(4, true);
        Data.Save(2);

        Data.Load(3);   // a slot not in the file: new data in the first world
        Assert.Equal(3, Data.DataNum);
        Assert.Equal("2", Data.GetFromUser("world"));
        Assert.False(Data.ReadFromFlags(4));
        // The new slot starts with flag 0 set and flag 4 clear. Nothing carries over from the slot
        // 2 data still in memory.
        Assert.True(Data.ReadFromFlags(0));

        Data.Load(2);   // the saved slot
        Assert.Equal(2, Data.DataNum);
        Assert.True(Data.ReadFromFlags(4));
        Assert.Equal("2", Data.getMeta(2)["world"]);
    }

    [Fact]
    public void PlayerData_FlagsOfANewSlotAreSavedAndReadBackByAFreshPlayerData()
    {
        Root(1);
        Data.WriteToFlags(5, true);
        // Host.Clear drops the running objects, so the second Root builds a new PlayerData that
        // must read flag 5 back from the file.
        Data.Save(1);
        Host.Clear();
        Root(1);
        Assert.True(Data.ReadFromFlags(5));
    }
}
