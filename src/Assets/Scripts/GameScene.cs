/*
 * The running world: a singleton holding the characters and structures that register with it, tag
 * lookups over them, and a clock in game minutes. With lightControl on, Awake restores the clock
 * from the loaded user's saved dayTime and Update advances it. AskDateTimeType maps the clock to
 * one of four periods.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイ中のワールド
/// キャラクターと建物の登録先、時刻の管理
/// </summary>
public class GameScene : SceneBase
{
    public static GameScene instance;

    public enum dayTimeType
    {
        morning,
        noon,
        evening,
        night
    }

    public Camera mainCamera;
    public List<CharacterBase> characters = new List<CharacterBase>();
    List<StructureBase> structures = new List<StructureBase>();

    public int spawnLimit;//モブの上限
    public float despawnDistance;//プレイヤーからこれ以上離れたモブは消える

    public bool lightControl;//時刻を進めてセーブするか
    public float dayTime;//分 (1440で一日)

    void Awake()
    {
        //新しいワールドのオブジェクトは最初のフレームから使う
        instance = this;

        // The saved value is read only when lightControl is on and a user is loaded; otherwise the
        // clock keeps its inspector value. float.Parse uses the current culture and throws on text
        // it cannot parse.
        if (lightControl && PlayerData.Instance != null && PlayerData.Instance.user != null)
        {
            string saved = PlayerData.Instance.GetFromUser("dayTime");
            if (saved != null)
            {
                dayTime = float.Parse(saved);
            }
        }
    }

    void Update()
    {
        //プレイの1秒がゲーム内の1分
        if (lightControl)
        {
            // The modulo wraps the clock past midnight: 1439.99 plus a 0.02-second frame gives
            // 0.01.
            dayTime = (dayTime + Time.deltaTime) % 1440;
        }
    }

    public void AddCharacter(CharacterBase character)
    {
        if (!characters.Contains(character))
        {
            characters.Add(character);
        }
    }

    public void removeCharacter(CharacterBase character)
    {
        characters.Remove(character);
    }

    public void AddStructure(StructureBase structure)
    {
        if (!structures.Contains(structure))
        {
            structures.Add(structure);
        }
    }

    public void RemoveStructure(StructureBase structure)
    {
        structures.Remove(structure);
    }

    public List<CharacterBase> AskCharacterWithTag(string tag)
    {
        // Each call builds a new list, so callers may change it; null entries in the registry are
        // skipped.
        List<CharacterBase> ret = new List<CharacterBase>();
        foreach (var character in characters)
        {
            if (character != null && character.characterTag == tag)
            {
                ret.Add(character);
            }
        }
        return ret;
    }

    public List<StructureBase> AskStructureWithTag(string tag)
    {
        List<StructureBase> ret = new List<StructureBase>();
        foreach (var structure in structures)
        {
            if (structure != null && structure.structureTag == tag)
            {
                ret.Add(structure);
            }
        }
        return ret;
    }

    //朝 5:00-9:59 昼 10:00-16:59 夕方 17:00-18:59 夜 それ以外
    public dayTimeType AskDateTimeType()
    {
        // For example, 1050 is 17:30, which is evening, and 290 is 4:50, which is night.
        float time = dayTime % 1440;
        if (time >= 300 && time < 600)
        {
            return dayTimeType.morning;
        }
        if (time >= 600 && time < 1020)
        {
            return dayTimeType.noon;
        }
        if (time >= 1020 && time < 1140)
        {
            return dayTimeType.evening;
        }
        return dayTimeType.night;
    }
}
