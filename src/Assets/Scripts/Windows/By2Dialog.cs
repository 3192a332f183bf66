/*
 * A yes/no dialog that Create builds under a given parent from the prefab at Resources path
 * Prefabs/Core/By2Dialog. Each button runs its callback, which may be null, and then destroys the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// はい/いいえの2択ダイアログ
/// どちらのボタンも押したら閉じる
/// </summary>
public class By2Dialog : MonoBehaviour
{
    public Text titleText;
    public Text messageText;
    public Text yesText;
    public Text noText;
    public Button yesButton;
    public Button noButton;

    public static By2Dialog Create(GameObject parent, string title, string text, string yes, string no, System.Action onYes, System.Action onNo)
    {
        GameObject obj = ReverieUtil.AddChild(parent, Resources.Load("Prefabs/Core/By2Dialog") as GameObject);
        By2Dialog dialog = obj.GetComponent<By2Dialog>();

        dialog.titleText.text = title;
        dialog.messageText.text = text;
        dialog.yesText.text = yes;
        dialog.noText.text = no;

        // The listeners close over this dialog and its own callbacks, so every Create call wires a
        // separate pair.
        dialog.yesButton.onClick.AddListener(() => dialog.OnClick(onYes));
        dialog.noButton.onClick.AddListener(() => dialog.OnClick(onNo));
        return dialog;
    }

    void OnClick(System.Action action)
    {
        if (action != null)
        {
            action();
        }
        Destroy(gameObject);
    }
}
