/*
 * A choice dialog that grows in with iTween on Start and stacks the buttons given to addButton
 * downward under buttonRoot. Any button runs its callback and then destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 選択ダイアログ
/// addButtonで並べたボタンのどれかを押すと閉じる
/// </summary>
public class DialogBase : MonoBehaviour
{
	public Text messageText;
	public Transform buttonRoot;//ボタンを並べる親
	public Button buttonPrefab;//ボタンの雛形(子にラベルのTextを持つ)

	const float BUTTON_SPACE = 40;//ボタンの間隔

	int buttonCount;
	Vector3 fullScale;

	protected virtual void Awake()
	{
		//生成直後にスケール0にされるので元の大きさを覚えておく
		fullScale = transform.localScale;
	}

	void Start()
	{
		//0から元の大きさに育つ
		iTween.ScaleTo(gameObject , iTween.Hash("x" , fullScale.x , "y" , fullScale.y , "z" , fullScale.z , "time" , 0.2f));
	}

	public void SetText(string message)
	{
		messageText.text = message;
	}

	public void addButton(string label , System.Action onClick)
	{
		GameObject obj = ReverieUtil.AddChild(buttonRoot.gameObject , buttonPrefab.gameObject);
		obj.SetActive(true);
		// Each button sits 40 units below the previous one, so the third button added goes to y =
		// -80.
		obj.transform.localPosition = new Vector3(0 , -BUTTON_SPACE * buttonCount , 0);
		buttonCount++;

		obj.GetComponentInChildren<Text>().text = label;
		obj.GetComponent<Button>().onClick.AddListener(() =>
		{
			// The callback runs before Close, so it can still use the dialog, and Unity removes
			// the object only at the end of the frame.
			onClick();
			Close();
		});
	}

	protected void Close()
	{
		Destroy(gameObject);
	}
}
