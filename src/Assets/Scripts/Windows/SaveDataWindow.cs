/*
 * The save/load panel for slots 1 to 3. Awake wires each slot's buttons, labels them from
 * MasterData's text constants and shows each slot's summary from PlayerData metadata. Save and
 * Delete refresh that slot's line, while Load switches SceneRoot to the loaded world and closes
 * the parent Menu. MasterData.instance and PlayerData.Instance must exist before Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// メニューのセーブ/ロード画面
/// スロットは１から３
/// </summary>
public class SaveDataWindow : MonoBehaviour
{
    public Menu parent;

    //スロット1から3の順
    public Text[] slotTexts;
    public Button[] saveButtons;
    public Button[] loadButtons;
    public Button[] deleteButtons;

    void Awake()
    {
        for (int i = 0; i < 3; i++)
        {
            // num is copied on each iteration because a for-loop variable is shared; lambdas
            // capturing i would all see 3.
            int num = i + 1;
            saveButtons[i].onClick.AddListener(() => Save(num));
            loadButtons[i].onClick.AddListener(() => Load(num));
            deleteButtons[i].onClick.AddListener(() => Delete(num));
            SetLabel(saveButtons[i], "save");
            SetLabel(loadButtons[i], "load");
            SetLabel(deleteButtons[i], "delete");
            Show(num);
        }
    }

    //ボタンのラベルをマスタの文言にする
    void SetLabel(Button button, string key)
    {
        Text label = button.GetComponentInChildren<Text>();
        if (label != null)
        {
            label.text = MasterData.instance.textConstMaster[key].text;
        }
    }

    //スロットの中身を表示する
    void Show(int num)
    {
        Dictionary<string, string> meta = PlayerData.Instance.getMeta(num);
        if (meta == null)
        {
            slotTexts[num - 1].text = num + " : " + MasterData.instance.textConstMaster["noData"].text;
            return;
        }

        string playerName = meta.ContainsKey("PlayerName") ? meta["PlayerName"] : "-------";

        string worldName = "";
        int worldNum;
        // The world name stays empty when the key is missing, is not a number, or is not in
        // worldMaster.
        if (meta.ContainsKey("world") && int.TryParse(meta["world"], out worldNum) && MasterData.instance.worldMaster.ContainsKey(worldNum))
        {
            worldName = MasterData.instance.worldMaster[worldNum].worldName;
        }

        int playTime = meta.ContainsKey("playTime") ? (int)float.Parse(meta["playTime"]) : 0;
        // playTime is in seconds and truncated, so 3725.6 shows as 1:02:05; hours are not padded.
        string time = (playTime / 3600) + ":" + (playTime / 60 % 60).ToString("00") + ":" + (playTime % 60).ToString("00");

        slotTexts[num - 1].text = num + " : " + playerName + "  " + worldName + "  " + time;
    }

    public void Save(int num)
    {
        PlayerData.Instance.Save(num);
        Show(num);
    }

    public void Load(int num)
    {
        PlayerData.Instance.Load(num);
        // The world is read after Load, so it is the loaded slot's world; int.Parse throws if the
        // user data has no world.
        SceneRoot.Instance.SceneChange(int.Parse(PlayerData.Instance.GetFromUser("world")));
        if (parent != null)
        {
            parent.Close();
        }
    }

    public void Delete(int num)
    {
        PlayerData.Instance.Delete(num);
        Show(num);
    }
}
