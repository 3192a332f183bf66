/*
 * A menu window that holds an input lock while open and shows one sub-window at a time under
 * contentBase. Start takes the lock, and Close calls closeAction, releases the lock and destroys
 * the menu, so SetCloseAction must run before any close. Opening save/load, options or the quit
 * dialog first destroys whatever ShownObject holds, then stores the new window there.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    public GameObject contentBase;
    GameObject ShownObject;
    System.Action closeAction;
    // Start is called before the first frame update
    void Start()
    {
        InputManager.instance.AddRock();
    }
    float timeCnt;

    // Update is called once per frame
    void Update()
    {
        timeCnt += Time.deltaTime;
        // Esc is ignored until 0.2 s have passed since the menu opened.
        if (InputManager.instance.AskInput(InputManager.InputType.Esc) && timeCnt > 0.2f)
        {
            Close();
            timeCnt = 0;
        }
    }

    public void SetCloseAction(System.Action action)
    {
        closeAction = action;
    }


    /// <summary>
    /// メニューを閉じて、OPENされていた画面を閉じて、
    /// </summary>
    public void Close()
    {
        closeAction();
        InputManager.instance.RemoveRock();
        Destroy(gameObject);
    }

    /// <summary>
    /// メニュー内からセーブロード画面を開く
    /// </summary>
    public void OpenSaveLoad()
    {
        if (ShownObject != null)
        {
            Destroy(ShownObject);
            ShownObject = null;
        }
        // The prefab is loaded from Resources, added under contentBase at zero local position and
        // rotation, and given this menu as its parent.
        GameObject obj = ReverieUtil.AddChild(contentBase,Resources.Load("Prefabs/Core/SaveDataWindow")as GameObject);
        obj.transform.localPosition = new Vector3(0, 0, 0);
        obj.transform.localRotation = Quaternion.Euler(0, 0, 0);
        ShownObject = obj;
        obj.GetComponent<SaveDataWindow>().parent = this;
    }

    /// <summary>
    /// メニュー内からオプション画面を開く
    /// </summary>
    public void OpenOption()
    {
        if (ShownObject != null)
        {
            Destroy(ShownObject);
            ShownObject = null;
        }
        GameObject obj = ReverieUtil.AddChild(contentBase, Resources.Load("Prefabs/Core/OptionWindow") as GameObject);
        obj.transform.localPosition = new Vector3(0, 0, 0);
        obj.transform.localRotation = Quaternion.Euler(0, 0, 0);
        ShownObject = obj;
        obj.GetComponent<OptionsWindow>().parent = this;
    }


    /// <summary>
    /// ゲームを終了する
    /// </summary>
    public void OpenGameEnd()
    {
        if (ShownObject != null)
        {
            Destroy(ShownObject);
            ShownObject = null;
        }

        // The dialog texts come from textConstMaster keys. The yes button quits the application,
        // and the no button has no action.
        By2Dialog dialog = By2Dialog.Create(contentBase,
            MasterData.instance.textConstMaster["exitGame"].text,
            MasterData.instance.textConstMaster["exitGame_text"].text,
            MasterData.instance.textConstMaster["yes"].text,
            MasterData.instance.textConstMaster["no"].text,
            () =>
            {
                Application.Quit();
            },
            null
            );

        ShownObject = dialog.gameObject;
    }

}
