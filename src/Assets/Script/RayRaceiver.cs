/*
 * Sets one Animator parameter when raycast hits, reported through RayReceive, meet the chosen
 * timing. Each RayReceive call adds a frame's deltaTime to the hit time and clears the exit timer.
 * Update counts the exit timer up while a hit is active and treats more than one second without a
 * call as leaving. OnEnter fires on every received hit, OnStay fires each frame once the hit time
 * passes stayDuratyion, and OnExit fires when the hit is lost.
 */
using UnityEngine;

//レイキャストを受けたら、セットしているアニメーターに指定の状態遷移を許可する
public class RayRaceiver : MonoBehaviour
{
	//接続先のアニメーター
	[SerializeField]
	private Animator targetAnimator;

	//変更先のパラメータ名(bool値の場合ホバーモード時trueにする)
	[SerializeField]
	private string paramName;

	//パラメータのタイプ
	[SerializeField]
	private ParamType paramType;

	public enum ParamType
	{
		boolType,
		intType,
		floatType
	}

	//変更するパラメータ変数
	[SerializeField]
	private string param;

	public enum Timing
	{
		OnEnter,	//始めて当たったら
		OnStay,		//stayDuratyion秒以上あたり続けたら
		OnExit		//外に出たら
	}

	//状態遷移のトリガー
	[SerializeField]
	private Timing timing;

	//レイが当たり続ける時間
	[SerializeField]
	private float stayDuratyion;
	//当たり続けて判定するまで
	private float stayTimer;
	//当たってない時間を計測、一秒当たってなかったら抜けた判定
	private float exitTimer;

	private bool isStay;


	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		//一旦離れたかみるといいよ
		if(isStay)
		{
			exitTimer += Time.deltaTime;
		}

		//あたり続けてるか調べるといいよ
		StayCheck();

		//外にでたらさよならだよ
		if(exitTimer > 1)
		{
			OnExit();
		}
	}

	//レイを受け取る
	public void RayReceive()
	{
		//タッチを始める
		isStay = true;

		//向いている時間を測定
		stayTimer += Time.deltaTime;

		//一旦離れるタイマーを初期化
		exitTimer = 0;

		//発動タイミングが始めて当たった時
		if(timing == Timing.OnEnter)
		{
			SetParam();
		}
	}

	//接続状態が継続状態化を測定する
	public void StayCheck()
	{
		//発動タイミングが継続時間
		if(timing != Timing.OnStay)
		{
			return;
		}

		//指定時間継続してたらさよならだよ
		if(stayTimer > stayDuratyion)
		{
			SetParam();
		}
	}

	//外に出たらどうすんの
	public void OnExit()
	{
		//離れたけど当たり時間が足りなかった
		if(timing == Timing.OnStay)
		{
			// An OnStay receiver that loses the hit starts its hit time over from zero.
			isStay = false;
			stayTimer = 0;
			return;
		}

		//出た
		if(timing == Timing.OnExit)
		{
			//当たっていた時間をリセットだよ
			stayTimer = 0;
			SetParam();
		}
	}

	//タイプに応じて指定アニメーターのコントローラの状態を変更する
	private void SetParam()
	{
		if(paramType == ParamType.boolType)
		{
			// Only "true", "True", "TRUE" and "1" give true; any other text sets false.
			bool b = param == "true" || param == "True" || param == "TRUE" || param == "1";

			targetAnimator.SetBool(paramName , b);
		}

		if(paramType == ParamType.intType)
		{
			// int.Parse and float.Parse throw a FormatException when param isn't a number.
			targetAnimator.SetInteger(paramName , int.Parse( param ));
		}

		if(paramType == ParamType.floatType)
		{
			targetAnimator.SetFloat(paramName , float.Parse( param ));
		}
	}
}
