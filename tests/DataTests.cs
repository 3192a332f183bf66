/*
 * Tests MasterData's reading of its master files in Japanese and in English, through a MasterData
 * whose lang is set before its first step. The tests check scenario text, character names,
 * constant texts, worlds, mob text and scenario unlock flags. Two tests first register their own
 * TextAsset under a master path with Host.Register, so the parsing of comment lines, escaped
 * newlines and the choice of mob lines can be seen on small inputs.
 */
using UnityEngine;
using Xunit;

public class DataTests : TestBase
{
    static MasterData Masters(MasterData.Langage lang)
    {
        // lang is set before the step, so the data loaded in that step is in the chosen language.
        var data = new GameObject("MasterData").AddComponent<MasterData>();
        data.lang = lang;
        Host.Step();
        return data;
    }

    [Theory] // Japanese files split by commas, English ones by tabs
    [InlineData(MasterData.Langage.JA_JP, "こんにちは、いい天気だね。", "ミナ", "ゲームを終了しますか？", "はじまりの町")]
    [InlineData(MasterData.Langage.EN_US, "Hello, nice weather today.", "Mina", "Do you want to quit the game?", "Starting Town")]
    public void MastersAreReadInEachLanguage(MasterData.Langage lang, string text, string name, string quit, string world)
    {
        MasterData data = Masters(lang);

        Assert.Equal((text, 1, "[player]"), (data.scenarioTextMaster[1001].text, data.scenarioTextMaster[1001].emotion, data.scenarioTextMaster[1002].characterName));
        // A name with no entry, "Nobody", comes back unchanged.
        Assert.Equal((name, "Nobody"), (data.CharacterNameCombert("ミナ"), data.CharacterNameCombert("Nobody")));
        Assert.Equal(quit, data.textConstMaster["exitGame_text"].text);
        Assert.Equal((world, "Prefabs/Scene/World1"), (data.worldMaster[1].worldName, data.worldMaster[1].path));
        Assert.Equal("self", data.mobTextMaster[55010001].characterName);
        Assert.Equal(new[] { 1, 2 }, data.ReadScenarioMaster()[2].unlockScenarioFlagNumbers);
    }

    [Fact]
    public void LinesWithASlashPairAreCommentsAndNewlinesAreEscaped()
    {
        // In C# source "\\n" is a backslash followed by n, which the reader must turn into a real
        // newline; the "url" line holds "//" inside a value and must be dropped as well, as only
        // "hello" remains.
        Host.Register("Master/TextConstMaster", new TextAsset("// index,text,description\nhello,one\\ntwo,x\nurl,http://x,y"));

        MasterData data = Masters(MasterData.Langage.JA_JP);

        Assert.Equal(new[] { "hello" }, data.textConstMaster.Keys);
        Assert.Equal("one" + System.Environment.NewLine + "two", data.textConstMaster["hello"].text);
    }

    [Fact]
    public void MobTextIsTheMobsOwnAndTheCommonOnesForItsKnowledgeAndFriendliness()
    {
        // id: character, friendliness, knowledge, event, line; the file ends with a newline
        Host.Register("Master/MobTextMaster", new TextAsset("2100020001,own,self,0\n12000001,k2f1,self,0\n15000001,k5f1,self,0\n52000001,k2f5,self,0\n13000001,k3f1,self,0\n22000001,k2f2,self,0\n21000001,k1f2,self,0\n"));

        // For arguments 21, 2 and 1 the expected keys are the mob's own row and the common rows
        // k2f1, k5f1 and k2f5, while k3f1, k2f2 and k1f2 are left out.
        var texts = Masters(MasterData.Langage.JA_JP).getCurrentMobText(21, 2, 1);

        Assert.Equal(new[] { 2100020001, 12000001, 15000001, 52000001 }, texts.Keys);
    }
}
