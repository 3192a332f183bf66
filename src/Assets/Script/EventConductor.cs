/*
 * Drives a character's talk sequence. Each talk request registers this conductor with
 * TalkEventController and asks it for permission at this conductor's priority. If allowed, the
 * request spawns one TextWindow under talkEvent using master text. Progress is gated through the
 * conductorAnimator's GoNext bool. It is cleared when a window or dialog appears. It is set again
 * when a driving window closes, a click finishes one, or a dialog button or name entry completes.
 * Start must run before any talk call, because it creates the window list and links each listed
 * character back to this conductor.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventConductor : MonoBehaviour
{
	//会話の起動元
	public List<Animator> targetAnimators;

	//会話を発生させる親棒
	public Animator conductorAnimator;

	//自身が発生させたイベントのfromIDリスト
	public List<CharacterBase> characters;

	//会話ウィンドウの親
	public Transform talkEvent;
	//現在のイベント番号
	private int currentEventNum;

	//現在表示されている会話ウィンドウ群
	private List<TextWindow> talkWindowList;

	/// <summary>
	/// Used for every speaker except the literal name "[player]", which gets the player prefab
	/// below.
	/// </summary>
	[SerializeField]
	private GameObject talkWindowPrefab;

	[SerializeField]
	private GameObject talkWindowPrefabForPlayer;

	[SerializeField]
	private GameObject dialogPrefab;

	/// <summary>
	/// Passed to TalkEventController.Apply with each talk request; the controller decides from it
	/// whether this conductor may start.
	/// </summary>
	public int priority;

	//start
	void Start()
	{
		//会話の生成リストを作る
		talkWindowList = new List<TextWindow>();

		// Each listed character gets this conductor assigned, so its talk callbacks come back
		// here.
		if(characters!=null&&characters.Count>0)
		{
			//キャラの紐づけ
			foreach(var character in characters)
			{
				character.conductor = this;
			}
		}
	}

	/// <summary>
	/// 指定のパラメータを指定の数値に遷移させる
	/// </summary>
	/// <param name="param"></param>
	/// <param name="number"></param>
	public void Conduct(string param , int number)
	{
		// Sets the same integer parameter on every target animator; an empty list does nothing.
		foreach(var targetAnimator in targetAnimators)
		{
			targetAnimator.SetInteger(param , number);
		}
	}

	/// <summary>
	/// Bool counterpart of Conduct, applied to every target animator.
	/// </summary>
	public void Conduct(string param , bool boolvalue)
	{
		foreach(var targetAnimator in targetAnimators)
		{
			targetAnimator.SetBool(param , boolvalue);
		}
	}


	/// <summary>
	/// 会話の発生
	/// </summary>
	/// <param name="id"></param>
	/// <param name="time"></param>
	public void talk(int id , float time , Transform position ,bool isDrive = true,bool isForceAuto = false)
	{
		//もし会話の起動元が指定されていなかったら初期枠を持つ
		if(talkEvent==null)
		{
			talkEvent = TalkEventController.instance.transform;
		}

		//産まれたばかりの時のために、登録確認
		if(!TalkEventController.instance.IsContainConductor(this))
		{
			TalkEventController.instance.RegistEventConductor(this);
		}

		// The oldest open window (index 0) is told to finish first, and this happens even when the
		// request below is rejected.
		if(talkWindowList.Count>0)
		{
			talkWindowList[0].ForceEndFromNextWindow();
		}

		//会話起動可否判定
		if(!TalkEventController.instance.Apply(this,priority))
		{
			// On rejection no window is created, and only the CharacterBase on this GameObject
			// hears about it.
			TalkRejected();
			return;
		}

		//idから会話のマスタデータ参照
		MasterData.ScenarioTextMasterData data = MasterData.instance.scenarioTextMaster[id];


		GameObject obj;
		// Rows whose speaker is exactly "[player]" get the player window prefab; every other name
		// gets the standard one.
		if(data.characterName == "[player]")
		{
			obj = Instantiate(talkWindowPrefabForPlayer);
		}
		else
		{
			obj = Instantiate(talkWindowPrefab);
		}
		TextWindow window = obj.GetComponent<TextWindow>();

		//会話ウィンドウを親と繋ぐ
		obj.transform.SetParent(talkEvent);
		// SetParent keeps the world transform by default, so scale and position are reset
		// afterwards to put the window at the parent's origin with zero scale.
		obj.transform.localScale = Vector3.zero;
		obj.transform.localPosition = Vector3.zero;

		//会話ウィンドウの初期化
		window.isDrive = isDrive;
		window.isFoceAuto = isForceAuto;
		window.SetMessage(data.characterName ,data.text , time , this , position);
		// Holds the conductor state machine until this window is clicked through or closed; both
		// paths set GoNext back to true only for driving windows.
		conductorAnimator.SetBool("GoNext" , false);
		// Windows are appended last, so index 0 stays the oldest window still open.
		talkWindowList.Add(window);
	}

	/// <summary>
	/// Same registration, force-end, priority check and window setup as talk, but the text comes
	/// from mobTextMaster instead of scenarioTextMaster.
	/// </summary>
	public void talkForMob(int id , float time , Transform position ,bool isDrive = true,bool isForceAuto = false)
	{
		//もし会話の起動元が指定されていなかったら初期枠を持つ
		if(talkEvent==null)
		{
			talkEvent = TalkEventController.instance.transform;
		}

		//産まれたばかりの時のために、登録確認
		if(!TalkEventController.instance.IsContainConductor(this))
		{
			TalkEventController.instance.RegistEventConductor(this);
		}

		if(talkWindowList.Count>0)
		{
			talkWindowList[0].ForceEndFromNextWindow();
		}

		//会話起動可否判定
		if(!TalkEventController.instance.Apply(this,priority))
		{
			TalkRejected();
			return;
		}

		//idから会話のマスタデータ参照
		MasterData.MobTextMasterData data = MasterData.instance.mobTextMaster[id];


		GameObject obj;
		if(data.characterName == "[player]")
		{
			obj = Instantiate(talkWindowPrefabForPlayer);
		}
		else
		{
			obj = Instantiate(talkWindowPrefab);
		}
		TextWindow window = obj.GetComponent<TextWindow>();

		//会話ウィンドウを親と繋ぐ
		obj.transform.SetParent(talkEvent);
		obj.transform.localScale = Vector3.zero;
		obj.transform.localPosition = Vector3.zero;

		//会話ウィンドウの初期化
		window.isDrive = isDrive;
		window.isFoceAuto = isForceAuto;

		//取得した名前が「self」だったら、迷惑変換されたペットの名前に上書きする
		string charaName = data.characterName;
		if(data.characterName == "self")
		{
			charaName = MasterData.instance.CharacterNameCombert(GetComponent<CharacterBase>().charaName);
		}

		window.SetMessage(charaName , data.text , time , this , position);
		conductorAnimator.SetBool("GoNext" , false);
		talkWindowList.Add(window);
	}

	//テキスト送りをキャンセル
	public void TalkCancelled()
	{
		//会話ウィンドウがある？
		if(talkWindowList.Count>0)
		{
			//ウィンドウを消す
			foreach(var window in talkWindowList)
			{
				window.cancell();

				//キャラクター君、お話終わったで
				GetComponent<CharacterBase>().TalkCancelled();
				// The break limits the loop to index 0, so only the oldest window is cancelled and
				// CharacterBase is notified once.
				break;
			}
		}
	}
	//強制会話打ち切り
	public void TalkForceTurmination()
	{
		//会話ウィンドウがある？
		if(talkWindowList.Count>0)
		{
			//ウィンドウを消す
			foreach(var window in talkWindowList)
			{
				// Unlike TalkCancelled, this releases the conductor in TalkEventController instead
				// of notifying the character; again only the first window is handled.
				window.cancell();
				//受付を解除する
				TalkEventController.instance.down(this);
				break;
			}
		}
	}

	/// <summary>
	/// Reached when Apply refuses a request; forwards the refusal to the CharacterBase on the same
	/// GameObject.
	/// </summary>
	public void TalkRejected()
	{
		GetComponent<CharacterBase>().TalkRejected();
	}

	//会話のクリックの流し（会話の開始判定、次会話へのドライブ等）
	public void OnTaklEventButtonClick()
	{
		//一番上の会話をいじりたいの
		if(talkWindowList.Count > 0)
		{
			// The body always ends in break, so each click examines only the oldest window.
			foreach(var obj in talkWindowList)
			{
				//既にキャラクターへの反映を開始した会話を終わらせる。
				//一番上の会話がまだ終わってない場合はfalseが返ってくるので、その時は次会話へのドライブは行わない
				bool forceEndChack = obj.ForceEnd();

				// Without a conductor animator nothing advances, and the character is not notified
				// either.
				if(conductorAnimator == null || !forceEndChack)
				{
					break;
				}

				// Only windows created with isDrive advance the state machine; non-driving windows
				// just end and notify the character.
				if(obj.isDrive)
				{
					conductorAnimator.SetBool("GoNext" , true);
				}

				//キャラクター君、お話終わったで
				GetComponent<CharacterBase>().OnTaklEventButtonClick();

				break;
			}
		}
	}

	//会話終了処理
	virtual public void removeTalkWindow(TextWindow textWindow)
	{
		//任意のウィンドウを削除
		foreach(var window in talkWindowList)
		{
			//みつけた！
			if(window == textWindow)
			{
				// Removing inside the foreach works only because the loop breaks right after;
				// continuing the enumeration would throw.
				talkWindowList.Remove(window);
				GetComponent<CharacterBase>().EndTalk();
				// Mirrors the click path: a driving window resumes the conductor state machine
				// when it closes, then the controller slot is released.
				if(window.isDrive)
				{
					conductorAnimator.SetBool("GoNext" , true);
				}
				//テキストウィンドウが会話を終わらせたら、会話発生受付を解除する
				TalkEventController.instance.down(this);
				break;
			}
		}
	}

	//選択ダイアログ生成
	virtual public void showDialog(string dialogMessage ,Dictionary <string , string> buttonArgs)
	{
		if(talkWindowList.Count > 0)
		{
			// As in talk, the oldest open window is told to finish before the dialog appears.
			talkWindowList[0].ForceEndFromNextWindow();
		}

		GameObject obj = Instantiate(dialogPrefab);
		DialogBase dialog = obj.GetComponent<DialogBase>();

		//会話ウィンドウを親と繋ぐ
		obj.transform.SetParent(talkEvent);
		obj.transform.localScale = Vector3.zero;
		obj.transform.localPosition = Vector3.zero;

		// dialogMessage must be a numeric id string; int.Parse throws on anything else, and
		// ReadMaster takes the text from scenarioTextMaster.
		dialog.SetText(ReadMaster (int.Parse(dialogMessage)));

		// Balanced by RemoveRock inside the button callback below, so the lock stays until a
		// button is pressed.
		InputManager.instance.AddRock();

		conductorAnimator.SetBool("GoNext" , false);

		//押したボタンに応じたコントローラのパラメータに代入する
		foreach(var buttonArg in buttonArgs)
		{
			// Each value has the form "param/number", and each key is a master text id for the
			// label. For example, a value of "Choice/2" makes its button set the int parameter
			// Choice to 2 and then set GoNext.
			string[] func = buttonArg.Value.Split('/');

			System.Action onClick;
			// The lambda captures this iteration's func, so each button keeps its own parameter
			// and value.
			onClick = ( () =>
			{
				conductorAnimator.SetInteger( func[0] , int.Parse( func[1]) );
				conductorAnimator.SetBool("GoNext" , true);
				InputManager.instance.RemoveRock();
			});

			dialog.addButton(ReadMaster( int.Parse( buttonArg.Key ) ),onClick);
		}
	}

	//名前入力ダイアログ生成
	virtual public void showNameInputDialog(string dialogMessage)
	{
		// Unlike showDialog, this does not finish open talk windows first.
		GameObject obj = Instantiate(Resources.Load("Prefabs/TalkEvent/inputDialog") as GameObject);
		InputDialog dialog = obj.GetComponent<InputDialog>();

		//会話ウィンドウを親と繋ぐ
		obj.transform.SetParent(talkEvent);
		obj.transform.localScale = Vector3.zero;
		obj.transform.localPosition = Vector3.zero;

		dialog.SetText(ReadMaster (int.Parse(dialogMessage)));

		//生成時にキャラクタを止める
		InputManager.instance.AddRock();

		//生成時にStateを停止させる
		conductorAnimator.SetBool("GoNext" , false);

		// Loads save data with argument 0 when no user is present yet, before the callback below
		// writes the name.
		if(PlayerData.Instance.user == null)
		{
			PlayerData.Instance.Load(0);
		}

		//ユーザ入力完了時にやること（ネストじゃあるまいしもう...）
		InputDialog.textInputCompleatDelegate compleatAction = null;
		// Runs once input is confirmed: it stores the name, resumes GoNext and releases the lock
		// taken above.
		compleatAction = ( ( str )=>
		{
			//フラグが立っていたら上書きしない
			if(!PlayerData.Instance.ReadFromFlags(1))
			{
				PlayerData.Instance.RegistToUser("PlayerName" , str);
			}

			//ここから下Show
			conductorAnimator.SetBool("GoNext" , true);

			//アクタのストップを解除
			InputManager.instance.RemoveRock();

		});

		//アクションを突っ込む
		dialog.SetTextInputCompleatAction(compleatAction);
	}

	//テキストマスタを読む
	string ReadMaster(int id)
	{
		// Shared by both dialogs for message and button label text.
		return MasterData.instance.scenarioTextMaster[id].text;
	}

	//やられたぜ...(ﾒｼｬﾘ)
	void OnDestroy()
	{
		// Unregisters so the controller no longer holds this destroyed conductor.
		TalkEventController.instance.RemoveEventConductor(this);
	}
}
