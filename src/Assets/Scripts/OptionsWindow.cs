using System;
using UnityEngine;
using UnityEngine.UI;

public class OptionsWindow : MonoBehaviour
{
    [SerializeField]
    private ReverieVolumeBar audioVolumeBar;

    public Menu parent;

    public Action CloseAction;
    // Start is called before the first frame update
    void Start()
    {
        //AudioSourceの音量を「0～1」で指定するため、「10」で割る。
        AudioManager.Instance.ReloadSettings();
        // "se" is stored as a string from 0 to 1, and the bar uses whole steps. For example, "0.7"
        // gives 7.
        int audioValue = Mathf.FloorToInt(float.Parse(PlayerData.Instance.user["se"]) * 10);
        this.audioVolumeBar.SetValue(audioValue);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //[Rev.20200621] 音量変更
    public void OnChangeVolumeSlider(int value)
    {
        // This is the inverse of Start, so bar value 7 is saved as "0.7".
        PlayerData.Instance.user["se"] = (value / 10.0f).ToString();
        AudioManager.Instance.ReloadSettings();
    }

    //ウィンドウを閉じる
    public void OnClickBack()
    {
        // The callback runs before the window is destroyed.
        if(CloseAction != null)
        {
            CloseAction();
        }
        Destroy(gameObject);
    }
}
