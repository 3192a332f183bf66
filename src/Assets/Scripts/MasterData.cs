/*
 * Loads the text master tables from Unity Resources at startup and keeps them in dictionaries that
 * other scripts read through the static instance. Start picks a folder from the inspector
 * language. Each Read*Master method then gets the non-comment lines of one asset from Read, splits
 * each line into positional columns and parses them into a struct. Japanese tables are split on
 * commas and other languages on tabs, but the name table is always tab-separated.
 * CharacterNameCombert and getCurrentMobText search the loaded tables, so they need Start to have
 * run first.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MasterData : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static MasterData instance;

    public enum Langage
    {
        JA_JP,
        EN_US
    }

    /// <summary>
    /// Chosen in the inspector. It selects the folder Start loads from and the column separator the
    /// readers use, and CharacterNameCombert only translates when it is EN_US.
    /// </summary>
    [SerializeField]
    public Langage lang;

    /// <summary>
    /// Table names are appended directly to this prefix, so JA_JP loads Master/WorldMaster and
    /// EN_US loads Master/EN/WorldMaster.
    /// </summary>
    private string MasterDataPath;

    public Dictionary<int, ScenarioMasterData> scenarioMaster;
    public Dictionary<int, WorldMasterData> worldMaster;
    public Dictionary<int, ScenarioTextMasterData> scenarioTextMaster;

    public Dictionary<string, TextConstMasterData> textConstMaster;
    public Dictionary<int, NameConvertMasterData> nameConvertMaster;
    public Dictionary<int, MobTextMasterData> mobTextMaster;

    public struct ScenarioMasterData
    {
        public int id;
        public int eventID;


        /// <summary>
        /// Parsed from a slash-separated column, e.g. 3/7/12 gives [3, 7, 12].
        /// </summary>
        public List<int> unlockScenarioFlagNumbers;
        public int compleatScenarioFlagNumber;

        public string title;
        public string description;
    }

    public struct WorldMasterData
    {
        public int id;
        public int unlockScenarioFlagNumber;

        public string prefabName;
        public string path;

        public string worldName;
    }

    public struct ScenarioTextMasterData
    {
        public int id;
        public string text;
        public string characterName;
        public int emotion;
    }

    public struct MobTextMasterData
    {
        public int id;
        public string text;
        public string characterName;
        public int emotion;
    }

    public struct TextConstMasterData
    {
        public string index;
        public string text;
        public string description;
    }

    public struct NameConvertMasterData
    {
        public int id;
        public string JA_JP;
        public string EN_US;
    }

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        // Parsing then follows en-US rules, with a period as the decimal mark, whatever the device
        // locale.
        CultureInfo.CurrentCulture = new CultureInfo("en-us");

        if (lang == Langage.JA_JP)
        {
            MasterDataPath = "Master/";
        }
        else if (lang == Langage.EN_US)
        {
            MasterDataPath = "Master/EN/";
        }

        CultureInfo.CurrentCulture = new CultureInfo("en-us");

        scenarioTextMaster = ReadScenarioTextMaster();
        worldMaster = ReadWorldMaster();
        textConstMaster = ReadTextConstMaster();
        nameConvertMaster = ReadNameConvertMaster();
        mobTextMaster = ReadMobTextMaster();
    }

    /// <summary>
    /// Returns the asset's text split on newlines, with empty lines dropped. Resources.Load gives
    /// null when no asset exists at path, so csv.text then throws.
    /// </summary>
    public List<string> Read(string path)
    {
        TextAsset csv = Resources.Load(path) as TextAsset;

        List<string> ret = new List<string>();

        char[] splitter = "\n".ToCharArray();
        var temporaryStringArray = csv.text.Split(splitter, System.StringSplitOptions.RemoveEmptyEntries);

        //取り出したデータを1項目ずつリストに格納
        for (var i = 0; i < temporaryStringArray.Length; i++)
        {
            // Any line containing // anywhere is skipped as a comment, including a data line whose
            // text contains //.
            if (temporaryStringArray[i].Contains("//")) continue;
            ret.Add(temporaryStringArray[i]);
        }
        return ret;
    }

    /// <summary>
    /// Splits on slash without trimming; an empty string yields one empty entry.
    /// </summary>
    public List<string> PargeToStringList(string str)
    {
        string[] splited = str.Split('/');
        List<string> ret = new List<string>();

        for (int i = 0; i < splited.Length; i++)
        {
            ret.Add(splited[i]);
        }

        return ret;
    }

    public List<int> PargeToIntList(string str)
    {
        string[] splited = str.Split('/');
        List<int> ret = new List<int>();

        for (int i = 0; i < splited.Length; i++)
        {
            // int.Parse throws on an empty or non-numeric piece, so a blank column or a trailing
            // slash such as 1/2/ aborts the whole table.
            ret.Add(int.Parse(splited[i]));
        }

        return ret;
    }

    public Dictionary<int, ScenarioMasterData> ReadScenarioMaster()
    {
        List<string> datList = Read(MasterDataPath + "ScenarioMaster");
        Dictionary<int, ScenarioMasterData> ret = new Dictionary<int, ScenarioMasterData>();

        char[] splitter = ",".ToCharArray();
        for (int i = 0; i < datList.Count; i++)
        {
            string[] datSplit = datList[i].Split(splitter);

            ScenarioMasterData data = new ScenarioMasterData();

            // A row with fewer than six columns throws IndexOutOfRangeException.
            data.id = int.Parse(datSplit[0]);
            data.eventID = int.Parse(datSplit[1]);
            data.unlockScenarioFlagNumbers = PargeToIntList(datSplit[2]);
            data.compleatScenarioFlagNumber = int.Parse(datSplit[3]);

            data.title = datSplit[4];
            data.description = datSplit[5];

            // Dictionary.Add throws ArgumentException on a repeated id, so ids must be unique
            // within a table.
            ret.Add(data.id, data);
        }

        return ret;
    }

    //シナリオのテキストを読み込み
    public Dictionary<int, ScenarioTextMasterData> ReadScenarioTextMaster()
    {
        List<string> datList = Read(MasterDataPath + "ScenarioTextMaster");
        Dictionary<int, ScenarioTextMasterData> ret = new Dictionary<int, ScenarioTextMasterData>();

        char[] splitter = ",".ToCharArray();
        // With tabs as separators, text in the non-Japanese tables can contain commas without
        // shifting the columns.
        if (lang != Langage.JA_JP) splitter = "	".ToCharArray();

        for (int i = 0; i < datList.Count; i++)
        {
            string[] datSplit = datList[i].Split(splitter);

            ScenarioTextMasterData data = new ScenarioTextMasterData();

            data.id = int.Parse(datSplit[0]);
            data.text = datSplit[1];
            data.characterName = datSplit[2];
            data.emotion = int.Parse(datSplit[3]);

            ret.Add(data.id, data);
        }

        return ret;
    }

    public Dictionary<int, MobTextMasterData> ReadMobTextMaster()
    {
        List<string> datList = Read(MasterDataPath + "MobTextMaster");
        Dictionary<int, MobTextMasterData> ret = new Dictionary<int, MobTextMasterData>();

        char[] splitter = ",".ToCharArray();
        if (lang != Langage.JA_JP) splitter = "	".ToCharArray();

        for (int i = 0; i < datList.Count; i++)
        {
            string[] datSplit = datList[i].Split(splitter);

            MobTextMasterData data = new MobTextMasterData();

            data.id = int.Parse(datSplit[0]);
            data.text = datSplit[1];
            data.characterName = datSplit[2];
            data.emotion = int.Parse(datSplit[3]);

            ret.Add(data.id, data);
        }

        return ret;
    }

    public Dictionary<string, TextConstMasterData> ReadTextConstMaster()
    {
        List<string> datList = Read(MasterDataPath + "TextConstMaster");
        Dictionary<string, TextConstMasterData> ret = new Dictionary<string, TextConstMasterData>();

        char[] splitter = ",".ToCharArray();
        if (lang != Langage.JA_JP) splitter = "	".ToCharArray();

        for (int i = 0; i < datList.Count; i++)
        {
            string[] datSplit = datList[i].Split(splitter);

            TextConstMasterData data = new TextConstMasterData();

            data.index = datSplit[0];
            data.text = datSplit[1];
            data.description = datSplit[2];

            // Turns the two-character sequence backslash-n written in the table into a real line
            // break. A raw newline inside a row would already have been split by Read.
            if (data.text.Contains("\\n"))
            {
                data.text = data.text.Replace("\\n", System.Environment.NewLine);
            }

            ret.Add(data.index, data);
        }

        return ret;
    }
    public Dictionary<int, NameConvertMasterData> ReadNameConvertMaster()
    {
        List<string> datList = Read(MasterDataPath + "NameConvertMaster");
        Dictionary<int, NameConvertMasterData> ret = new Dictionary<int, NameConvertMasterData>();

        // Tab-separated whatever lang is; the columns are id, Japanese name, English name.
        char[] splitter = "	".ToCharArray();

        for (int i = 0; i < datList.Count; i++)
        {
            string[] datSplit = datList[i].Split(splitter);

            NameConvertMasterData data = new NameConvertMasterData();

            data.id = int.Parse(datSplit[0]);
            data.JA_JP = datSplit[1];
            data.EN_US = datSplit[2];

            ret.Add(data.id, data);
        }

        return ret;
    }

    public Dictionary<int, WorldMasterData> ReadWorldMaster()
    {
        List<string> datList = Read(MasterDataPath + "WorldMaster");
        Dictionary<int, WorldMasterData> ret = new Dictionary<int, WorldMasterData>();

        char[] splitter = ",".ToCharArray();
        if (lang != Langage.JA_JP) splitter = "	".ToCharArray();

        for (int i = 0; i < datList.Count; i++)
        {
            string[] datSplit = datList[i].Split(splitter);

            WorldMasterData data = new WorldMasterData();

            data.id = int.Parse(datSplit[0]);
            data.unlockScenarioFlagNumber = int.Parse(datSplit[1]);
            data.prefabName = datSplit[2];
            data.path = datSplit[3];
            data.worldName = datSplit[4];

            ret.Add(data.id, data);
        }

        return ret;
    }

    /// <summary>
    /// 変換前の名前情報を渡すと、変換後の名前を返すやつです。
    /// </summary>
    /// <param name="charaName"></param>
    /// <returns></returns>
    public string CharacterNameCombert(string charaName)
    {
        string ret = charaName;

        // Linear scan in which the first row whose JA_JP column equals charaName wins. Under
        // JA_JP, or when no row matches, the input comes back unchanged.
        foreach (KeyValuePair<int, NameConvertMasterData> pair in nameConvertMaster)
        {
            if (pair.Value.JA_JP == charaName)
            {
                if (lang == Langage.EN_US)
                {
                    return pair.Value.EN_US;
                }
            }
        }

        return ret;
    }

    public Dictionary<int, MobTextMasterData> getCurrentMobText(int characterID, int knowledge, int friendryLevel)
    {
        //キャラ固定のデータと、共通データを返す。
        Dictionary<int, MobTextMasterData> ret = new Dictionary<int, MobTextMasterData>();

        // Ids are read as decimal digit fields. A row is kept if its digits from the
        // hundred-millions place up equal characterID and its ten-millions and millions digits are
        // both 0: 300001234 with characterID 3 gives 3 and 300 % 100 = 0. Otherwise the millions
        // digit must equal knowledge or 5, and the ten-millions digit must equal friendryLevel or
        // 5, whatever the character digits are. 305004321 has millions digit 5 and ten-millions
        // digit 0, so it is kept when friendryLevel is 0.
        foreach (KeyValuePair<int, MobTextMasterData> pair in mobTextMaster)
        {
            if ((pair.Value.id / 100000000) % 1000 == characterID && (pair.Value.id / 1000000) % 100 == 0)
            {
                ret.Add(pair.Value.id, pair.Value);
            }
            else if (pair.Value.id / 1000000 % 10 == knowledge || pair.Value.id / 1000000 % 10 == 5)
            {
                if (pair.Value.id / 10000000 % 10 == friendryLevel || pair.Value.id / 10000000 % 10 == 5)
                {
                    ret.Add(pair.Value.id, pair.Value);
                }
            }
        }

        return ret;
    }
}
