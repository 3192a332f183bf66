/*
 * Adds an input field and an OK button to DialogBase. OK passes the field's text to the callback
 * set beforehand, if one was set, then closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 文字入力ダイアログ
/// OKで入力された文字を渡して閉じる
/// </summary>
public class InputDialog : DialogBase
{
	public delegate void textInputCompleatDelegate(string str);

	public InputField inputField;
	public Button okButton;

	textInputCompleatDelegate compleatAction;

	protected override void Awake()
	{
		base.Awake();
		okButton.onClick.AddListener(OnOk);
	}

	public void SetTextInputCompleatAction(textInputCompleatDelegate action)
	{
		compleatAction = action;
	}

	void OnOk()
	{
		if(compleatAction != null)
		{
			compleatAction(inputField.text);
		}
		Close();
	}
}
