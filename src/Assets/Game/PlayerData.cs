/*
 * Keeps the game's save data as nested JSON in one file under the persistent data path and exposes
 * it through a static instance. The file maps a slot number to a slot object whose sections
 * (flags, user, characterJSONs and meta) are each JSON strings in turn. Awake reads the whole
 * file, Load unpacks one slot into the working dictionaries, gameplay reads and writes them
 * through the flag and user helpers, and Save packs them back into the slot and rewrites the file.
 * Save does nothing until Load or Reset has run.
 */
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System;
using UnityEngine;
using LitJson;

public class PlayerData : MonoBehaviour
{
    private static PlayerData instance;

    public bool reset;//リセットのスイッチ
    public int firstWorldNum;//はじめのワールドナンバー

    /// <summary>
    /// Maps a slot number, as a string, to that slot's serialized JSON. Save and Delete write this
    /// whole map to the file.
    /// </summary>
    public Dictionary<string, string> AllSaveData;//セーブデータの合計
    /// <summary>
    /// Holds the sections of the current slot, each still a JSON string. getMeta also replaces it
    /// with whichever slot it inspects, so a later Save starts from that slot's sections.
    /// </summary>
    private Dictionary<string, string> Data;//セーブデータ1つ
    private Dictionary<string, string> flags;//exchange内のフラグ
    public Dictionary<string, string> user;//プレイヤーの記録をしておくデータ
    private Dictionary<string, string> characterJSONs;//キャラそれぞれのデータ
    private Dictionary<string, string> meta;//メタデータ プレイ時間、
    /// <summary>
    /// Created fresh by Load and never included in Save.
    /// </summary>
    public Dictionary<string, string> tempData;//セーブしない一時データ　呟きの重複防止などに

    /// <summary>
    /// Built from characterJSONs at Load and turned back into JSON at Save.
    /// </summary>
    public Dictionary<string, characterDataObject> characters;//シーンごとの呟きの記録
    public int playerWorldNum;
    public bool  IsLoaded
    {
        get
        {
            return isLoaded;
        }
    }

    public int DataNum
    {
        get
        {
            return dataNum;
        }
    }

    public static PlayerData Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Set by Load to the requested slot. Reset always sets 1.
    /// </summary>
    int dataNum;//１から３
    private void Update()
    {
        // Counts seconds since the last Load or Save. Save adds this into meta's total and zeroes
        // it.
        playTime += Time.deltaTime;
    }
    float playTime;//総ゲームプレイ時間
    bool isLoaded;
    string filePath;
    private void Awake()
    {
        // Fixing the culture to en-US keeps float.Parse and ToString of play time on a dot decimal
        // separator, so a saved value reads back the same under any system locale.
        CultureInfo.CurrentCulture = new CultureInfo("en-us");
        filePath = Application.persistentDataPath + "/savedata.json";
        instance = this;
        // This only fills AllSaveData. No slot is unpacked until Load or Reset, so isLoaded stays
        // false and Save is blocked.
        AlldataToDictionaly();
        if (reset)
        {
            // The reset switch clears only PlayerPrefs. The JSON save file is left as it is.
            PlayerPrefs.DeleteAll();
        }
        isLoaded = false;
    }
    public void AlldataToDictionaly()
    {
        // A missing file is created empty, so later reads return an empty string instead of
        // failing.
        if (!File.Exists(filePath))
        {
            AllSaveData = new Dictionary<string, string>();
            File.Create(filePath).Dispose();
        }
        else
        {
            var format = ReadFlomFile();
            Debug.Log(format.Replace(@"\", "").Replace("\"{", "{").Replace("}\"", "}"));

            // An empty file yields an empty slot map instead of being parsed.
            if (format != "")
            {
                AllSaveData = JsonMapper.ToObject<Dictionary<string, string>>(format);

            }
            else
            {
                AllSaveData = new Dictionary<string, string>() { };
            }
        }

    }

    public void Reset()
    {
        // Starts a fresh session in memory and marks it loaded, without reading or writing the
        // file. AllSaveData is emptied too, so the next Save writes a file holding only the slot
        // it is given.
        AllSaveData = new Dictionary<string, string>();
        Data = new Dictionary<string, string>();
        flags = new Dictionary<string, string>();
        user = new Dictionary<string, string>();
        characterJSONs = new Dictionary<string, string>();
        characters = new Dictionary<string, characterDataObject>();
        meta = new Dictionary<string, string>();
        user.Add("world", firstWorldNum.ToString());
        dataNum = 1;
        // user was just created, so jump always starts as "true" here.
        if (!user.ContainsKey("jump")) user.Add("jump", "true");
        isLoaded = true;
    }
    public Dictionary<string, string> getMeta(int saveDataNum)
    {
        // Returns a slot's meta section as a map, or null when the slot or its meta is absent.
        if (AllSaveData.ContainsKey(saveDataNum.ToString()))
        {
            Data = JsonMapper.ToObject<Dictionary<string, string>>(AllSaveData[saveDataNum.ToString()]);
            if (Data.ContainsKey("meta"))
            {
                return JsonMapper.ToObject<Dictionary<string, string>>(Data["meta"]);

            }
            else
            {
                return null;
            }

        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// プレイヤーが記録されるデータ こんけーなど
    /// </summary>
    public void RegistToUser(string key, string value)
    {
        // Inserts or overwrites, so a repeated key keeps the latest value.
        if (user.ContainsKey(key))
        {
            user[key] = value;
        }
        else
        {
            user.Add(key, value);
        }
    }
    public string GetFromUser(string key)
    {
        if (user.ContainsKey(key))
        {
            // Unknown keys give null, not an empty string.
            return user[key];
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// ゲームシーンの中で必要なフラグの読み取り
    /// </summary>
    public bool ReadFromFlags(int flagNo)
    {
        if (flagNo == 0) return true;//条件のないフラグは通す
        // Flags are stored as "1" or "0" strings. A missing key or any value other than "1" reads
        // false, so a flag 12 that was never written gives false.
        if (flags.ContainsKey(flagNo.ToString()) && flags[flagNo.ToString()] == "1")
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// ゲームシーンで必要なフラグのセット
    /// </summary>
    public void WriteToFlags(int flagNumber, bool flag)
    {
        if (flags.ContainsKey(flagNumber.ToString()))
        {
            // Stored in the "1"/"0" form that ReadFromFlags compares against.
            flags[flagNumber.ToString()] = flag ? "1" : "0";
        }
        else
        {
            flags.Add(flagNumber.ToString(), flag ? "1" : "0");
        }
    }

    /// <summary>
    /// キャラの個性をロードする
    /// </summary>

    public void Load(int saveDataNumber)
    { 


        // Load parses the file again, replacing AllSaveData with what is on disk.
        tempData=new Dictionary<string, string>();
        var format = ReadFlomFile();
        // There are three outcomes. If the slot exists, each section is parsed, with an empty map
        // for any missing one. If the file has other slots but not this one, a new game starts at
        // firstWorldNum. If the file is empty, a new game starts with an empty slot map.
        if (format != "")
        {
          
            AllSaveData = JsonMapper.ToObject<Dictionary<string, string>>(format);
            if (AllSaveData.ContainsKey(saveDataNumber.ToString()))
            {
               
                Data = JsonMapper.ToObject<Dictionary<string, string>>(AllSaveData[saveDataNumber.ToString()]);
                if (Data.ContainsKey("flags"))
                {
                    flags = JsonMapper.ToObject<Dictionary<string, string>>(Data["flags"]);
                }
                else
                {
                    flags = new Dictionary<string, string>();
                }
                if (Data.ContainsKey("user"))
                {
                    user = JsonMapper.ToObject<Dictionary<string, string>>(Data["user"]);
                }
                else
                {
                    user = new Dictionary<string, string>();
                }
                if (Data.ContainsKey("characterJSONs"))
                {
                    characterJSONs = JsonMapper.ToObject<Dictionary<string, string>>(Data["characterJSONs"]);
                }
                else
                {
                    characterJSONs = new Dictionary<string, string>();
                }
                if (Data.ContainsKey("meta"))
                {
                    meta = JsonMapper.ToObject<Dictionary<string, string>>(Data["meta"]);
                }
                else
                {
                    meta = new Dictionary<string, string>();
                }
                // Starts empty and is filled from characterJSONs by SetUpCharacters.
                characters = new Dictionary<string, characterDataObject>();
                dataNum = saveDataNumber;
            }
            else
            {
                //新しいデータ
                Data = new Dictionary<string, string>();
                flags = new Dictionary<string, string>();
                user = new Dictionary<string, string>();
                characterJSONs = new Dictionary<string, string>();
                characters = new Dictionary<string, characterDataObject>();
                meta = new Dictionary<string, string>();
                user.Add("world", firstWorldNum.ToString());
                dataNum = saveDataNumber;
            }
           
            // Play time restarts for whichever slot was just chosen.
            playTime = 0;
        }
        else
        {
            AllSaveData = new Dictionary<string, string>();
            Data = new Dictionary<string, string>();
            flags = new Dictionary<string, string>();
            user = new Dictionary<string, string>();
            characterJSONs = new Dictionary<string, string>();
            characters = new Dictionary<string, characterDataObject>();
            meta = new Dictionary<string, string>();
            user.Add("world", firstWorldNum.ToString());

            dataNum = saveDataNumber;

            playTime = 0;

        }
        // Any user map lacking jump gets it as "true".
        if (!user.ContainsKey("jump")) user.Add("jump", "true");
        // Must run after the branches above, because it reads characterJSONs and adds into
        // characters, and each branch has just replaced both.
        SetUpCharacters();

        AudioManager.Instance.ReloadSettings();
        // Set last, after AudioManager.ReloadSettings, and this is what lets Save proceed.
        isLoaded = true;

    }
    private void SetUpCharacters()
    {
        foreach (KeyValuePair<string, string> pair in characterJSONs)
        {
         
            var characterparams = new characterDataObject();
           
            // LoadJson expects a map with flags and params entries, the shape ExportJson writes.
            characterparams.LoadJson(pair.Value);
          
            // characters is always new before this loop, so Add cannot meet a duplicate key.
            characters.Add(pair.Key, characterparams);
        }
        
    }

    /// <summary>
    /// Copies each live character object back into characterJSONs. Entries with no matching object
    /// are kept unchanged.
    /// </summary>
    private void UpdateCharacterJsons()
    {
        foreach (KeyValuePair<string, characterDataObject> pair in characters)
        {
            if (characterJSONs.ContainsKey(pair.Key))
            {
                characterJSONs[pair.Key] = pair.Value.ExportJson();
            }
            else
            {
                characterJSONs.Add(pair.Key, pair.Value.ExportJson());
            }
        }
    }


    /// <summary>
    /// ネストが深いので注目
    /// </summary>

    public void Save(int savedataNum)
    {
        // Before Load or Reset the working maps may be null, so Save quietly does nothing.
        if (!isLoaded) return;
        UpdateCharacterJsons();
        //exchangeF
            if (Data.ContainsKey("flags"))
            {
                Data["flags"] = JsonMapper.ToJson(flags);
            }
            else
            {
                Data.Add("flags", JsonMapper.ToJson(flags));
            }
        //userF
        if (GameScene.instance&&GameScene.instance.lightControl)
        {
            RegistToUser("dayTime", (GameScene.instance.dayTime % 1440).ToString());
        }
        if (Data.ContainsKey("user"))
        {
            Data["user"] = JsonMapper.ToJson(user);
        }
        else
        {
            Data.Add("user", JsonMapper.ToJson(user));
        }
        //character
        if (Data.ContainsKey("characterJSONs"))
        {
            Data["characterJSONs"] = JsonMapper.ToJson(characterJSONs);
        }
        else
        {
            var a = JsonMapper.ToJson(characterJSONs);
            Data.Add("characterJSONs", a);
        }
        //meta
        if (Data.ContainsKey("meta"))
        {
            if (meta.ContainsKey("playTime"))
            {
                // Play time is cumulative: stored "120.5" plus 30 seconds since the last Load or
                // Save gives "150.5", and then the counter restarts at 0.
                meta["playTime"] = (float.Parse(meta["playTime"]) + playTime).ToString();
                playTime = 0;
            }
            else
            {
                meta.Add("playTime", playTime.ToString());
                playTime = 0;
            }
            // world and PlayerName are copied from user into meta, with "0" and "-------" when
            // user lacks them.
            if (meta.ContainsKey("world"))
            {
                if (user.ContainsKey("world"))
                {
                    meta["world"] = user["world"];
                }
                else
                {
                    meta["world"] = "0";
                }
            }
            else
            {
                if (user.ContainsKey("world"))
                {
                    meta.Add("world", user["world"]);
                }
                else
                {
                    meta.Add("world", "0");
                }
            }

            if (meta.ContainsKey("PlayerName"))
            {
                if (user.ContainsKey("PlayerName"))
                {
                    meta["PlayerName"] = user["PlayerName"];

                }
                else
                {
                    meta["PlayerName"] = "-------";
                }
            }
            else
            {
                if (user.ContainsKey("PlayerName"))
                {
                    meta.Add("PlayerName", user["PlayerName"]);

                }
                else
                {
                    meta.Add("PlayerName", "-------");

                }
            }
            Data["meta"] = JsonMapper.ToJson(meta);
        }
        else
        {
            // The slot has no meta section yet, so meta is filled with playTime, world and
            // PlayerName before being stored.
            meta.Add("playTime", playTime.ToString());
            playTime = 0;
            if (user.ContainsKey("world"))
            {
                meta.Add("world", user["world"]);
            }
            else
            {
                meta.Add("world", "0");
            }
            meta.Add("PlayerName", user.ContainsKey("PlayerName") ? user["PlayerName"] : "-------");
            Data.Add("meta", JsonMapper.ToJson(meta));
        }

        //save
        if (AllSaveData.ContainsKey(savedataNum.ToString()))
        {
            AllSaveData[savedataNum.ToString()] = JsonMapper.ToJson(Data);
        }
        else
        {
            AllSaveData.Add(savedataNum.ToString(), JsonMapper.ToJson(Data));
        }
        var data = JsonMapper.ToJson(AllSaveData);
        WriteToFile(data);
        Debug.Log(data);

    }
    /// <summary>
    /// セーブデータを消す
    /// </summary>
    public void Delete(int dataNum)
    {
        // Only an existing slot changes the file. Data and the working maps are not cleared, so
        // the loaded slot can still be saved again.
        if (AllSaveData.ContainsKey(dataNum.ToString()))
        {
            AllSaveData.Remove(dataNum.ToString());
            var data = JsonMapper.ToJson(AllSaveData);
            WriteToFile(data);
        }
    }
    #region ファイルの読み書き系
    string ReadFlomFile()
    {
        Debug.Log(filePath);
        // A missing file gives "", which every caller here treats as no save data.
        if (File.Exists(filePath))
        {
            using StreamReader sr = new StreamReader(filePath);
            var rdata = sr.ReadToEnd();
            sr.Close();
            return rdata;
        }
        else
        {
            return "";
        }

    }
    void WriteToFile(string data)
    {
        using StreamWriter sw = new StreamWriter(filePath);
        sw.Write(data);
        sw.Flush();
        sw.Close();
        Debug.Log(data);
    }
    #endregion

    /// <summary>
    /// キャラクター個性を保存するためのデータクラス
    /// </summary>
    public class characterDataObject
    {
        /// <summary>
        /// Not part of ExportJson, so it is not saved.
        /// </summary>
        public string characterName;
        Dictionary<string, string> flags;
        Dictionary<string, int> characterParametors;

        public characterDataObject()
        {
            flags = new Dictionary<string, string>();
            characterParametors = new Dictionary<string, int>();
        }
        /// <summary>
        /// jsonに変えて返す
        /// </summary>
        public string ExportJson()
        {
            // Each inner map is serialized first and stored as a string, giving a map like
            // {"flags":"{...}","params":"{...}"}.
            Dictionary<string, string> export = new Dictionary<string, string>();
            var a=JsonMapper.ToJson(flags);
            var b=JsonMapper.ToJson(characterParametors);
            export.Add("flags", a);
            export.Add("params", b);
            return JsonMapper.ToJson(export);
        }
        /// <summary>
        /// jsonから自分に読み込み
        /// </summary>
        public void LoadJson(string json)
        {
            var p = JsonMapper.ToObject<Dictionary<string, string>>(json);
            // Both keys must be present. A missing one makes the indexer throw
            // KeyNotFoundException.
            flags = JsonMapper.ToObject<Dictionary<string, string>>(p["flags"]);
            characterParametors = JsonMapper.ToObject<Dictionary<string, int>>(p["params"]);
        }
        /// <summary>
        /// フラグの読み込み
        /// </summary>
        public string readFromFlags(string key)
        {
            if (flags.ContainsKey(key))
            {
                return flags[key];
            }
            else
            {
                // A missing flag reads as the string "false", unlike PlayerData.ReadFromFlags,
                // which uses "1" and "0".
                return "false";
            }
        }
        /// <summary>
        /// フラグの差し込み
        /// </summary>
        public void writeToFlags(string key, string value)
        {
            if (flags.ContainsKey(key))
            {
                flags[key] = value;
            }
            else
            {
                flags.Add(key, value);
            }
        }
        /// <summary>
        /// パラメーターの読み込み
        /// </summary>
        public int readFromParam(string key)
        {
            if (characterParametors.ContainsKey(key))
            {
                return characterParametors[key];
            }
            else
            {
                // A missing parameter reads as 0.
                return 0;
            }
        }

        /// <summary>
        /// パラメーターの差し込み
        /// </summary>
        public void writeToParams(string key, int value)
        {
            if (characterParametors.ContainsKey(key))
            {
                characterParametors[key] = value;
            }
            else
            {
                characterParametors.Add(key, value);
            }
        }

    }
}
