/*
 * A talk window that reveals its message over time seconds while following a target Transform
 * every frame. Clicks go to its EventConductor, and Close tells the conductor before destroying
 * the window. Once the window is closed, Update, OnClick and further Close calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 会話ウィンドウ
/// EventConductorが作って、クリックされたらEventConductorに流す
/// </summary>
public class TextWindow : MonoBehaviour
{
	public Text nameText;
	public Text messageText;
	public Button button;//会話ウィンドウのボタン(layer11)

	public bool isDrive;//終わったらGoNextするか
	public bool isFoceAuto;//時間が過ぎたら勝手に終わるか

	EventConductor conductor;
	Transform position;
	string message = "";
	float time;
	float timer;
	bool isShowAll;
	bool isClosed;
	Vector3 fullScale;

	void Awake()
	{
		//生成直後にスケール0にされるので元の大きさを覚えておく
		fullScale = transform.localScale;
		button.onClick.AddListener(OnClick);
	}

	void Start()
	{
		//0から元の大きさに育つ
		iTween.ScaleTo(gameObject , iTween.Hash("x" , fullScale.x , "y" , fullScale.y , "z" , fullScale.z , "time" , 0.2f));
	}

	void Update()
	{
		if(isClosed)
		{
			return;
		}
		Follow();

		timer += Time.deltaTime;
		if(!isShowAll && timer >= time)
		{
			isShowAll = true;
		}
		ShowText();

		//強制オートは時間が来たら勝手に終わる
		if(isFoceAuto && timer >= time)
		{
			Close();
		}
	}

	public void SetMessage(string name , string text , float time , EventConductor conductor , Transform position)
	{
		this.conductor = conductor;
		this.position = position;
		this.message = text;
		this.time = time;
		timer = 0;
		// A time of zero or less shows the whole message at once, which also keeps ShowText from
		// dividing by zero.
		isShowAll = time <= 0;

		if(nameText != null)
		{
			nameText.text = name;
		}
		ShowText();
		Follow();
	}

	//クリックされたらconductorに流す
	void OnClick()
	{
		if(conductor != null && !isClosed)
		{
			conductor.OnTaklEventButtonClick();
		}
	}

	/// <summary>
	/// 表示途中なら全部表示してfalse、表示し終わっていたら閉じてtrue
	/// </summary>
	public bool ForceEnd()
	{
		if(!isShowAll)
		{
			isShowAll = true;
			ShowText();
			return false;
		}
		Close();
		return true;
	}

	//次の会話が来たので即座に閉じる
	public void ForceEndFromNextWindow()
	{
		Close();
	}

	public void cancell()
	{
		Close();
	}

	void ShowText()
	{
		int length = message.Length;
		if(!isShowAll)
		{
			// The number of revealed characters grows in proportion to elapsed time and is
			// truncated: a 20-character message over 2 seconds shows 5 characters at 0.5 seconds.
			length = (int)(message.Length * timer / time);
			if(length > message.Length)
			{
				length = message.Length;
			}
		}
		messageText.text = message.Substring(0 , length);
	}

	void Follow()
	{
		if(position != null)
		{
			transform.position = position.position;
		}
	}

	void Close()
	{
		if(isClosed)
		{
			return;
		}
		// isClosed is set before the conductor is notified, so a Close reached again during
		// removeTalkWindow returns at once.
		isClosed = true;
		if(conductor != null)
		{
			conductor.removeTalkWindow(this);
		}
		Destroy(gameObject);
	}
}
