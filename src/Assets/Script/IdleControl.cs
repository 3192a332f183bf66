/*
 * Animates a face mesh's idle behaviour every LateUpdate: random blinks, mouth shapes driven by
 * the characters of a string, and an optional breathing AudioSource that follows volume and scale.
 * Blinks add an offset to the blink blend shapes on top of whatever weight the mesh already holds.
 * That offset is capped by how strongly the other eye expressions are active. Lip sync takes one
 * character at a time from the string given to setLipsyncString and maps it to one of eight
 * groups. It then shapes a rise, hold and fall of the matching LipsyncKeys entry over that
 * character's time slot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IdleControl : MonoBehaviour
{
	//ターゲットの顔オブジェクト
	public SkinnedMeshRenderer faceMesh;

	//まばたきスピード要素分担用のキャラクターアニメーター
	public Animator targetAnimator;

	//左目につながってるエクスプレッション、目に最大値があったら突っ込んどいて下さい
	public List<int> eyesBlendShapeL;

	//left
	public List<float> eyesBlendShapePowersL;

	//右目につながってるエクスプレッション、目に最大値があったら突っ込んどいて下さい
	public List<int> eyesBlendShapeR;

	//right
	public List<float> eyesBlendShapePowersR;

	//左目のエクスプレッションインデックス
	public int blinkL;
	//右目
	public int blinkR;

	//瞬きまでの経過時間
	private float blinkTimer;

	//まばたきの総所要時間
	public float blinkDurationDefault = 0.1f;

	//left
	public float speedL;

	//right
	public float speedR;

	//瞬きで変化させるブレンドシェイプの経過時間
	private float correctL;
	private float correctR;

	/// <summary>
	/// Randomly scaled time since the last blink, compared with blinkThreshold to start the next
	/// one.
	/// </summary>
	private float blinkThresholdTimer;

	//まばたきの閾値
	private float blinkThreshold;

	//連続でまばたきが起こるか
	private int blinkcontinuousCnt;

	//リップシンク用に送られるキー
	public List<int> LipsyncKeys;

	//まぁ...押し込め
	private List<string> LipsyncMap;

	//リップシンクに変換される文字列
	private string lipsyncStr;

	//リップシンクの文字表示時間
	private float lipsyncTime;

	//文字の表示終了時間
	private float currentStrTimer;

	//連続でキャラがしゃべり始めた時にシンク順序を初期化するためのトリガー
	private int syncCounter;
	/// <summary>
	/// Group of the character being spoken, 0 to 7, or -1 for a closed mouth.
	/// </summary>
	private int lipsyncIndex;
	/// <summary>
	/// Group of the previous character, faded out during the first quarter of the new slot and
	/// reset to -1 after that.
	/// </summary>
	private int beforeLipsyncIndex;

	//被ドラッグ中の吐息
	[SerializeField]
	private AudioSource hart;

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so the first wait is 0.01 to 1.99 randomly
	/// scaled seconds.
	/// </summary>
	void Start ()
	{
		//最初の行動を決める
		blinkThreshold = Random.Range(1,200) / 100f;

		//シンク対象の字列挙
		LipsyncMap = new List<string>();

		//あ
		LipsyncMap.Add("あかさたなはまやらわアカサタナハマヤラワゃャぁァがざだばガザダバ");
		// Groups are indexed by position: 0 to 4 are vowel rows, 5 is the syllabic n, 6 is
		// punctuation and spaces, and 7 is the long-vowel mark. SyncExcution treats 5 and 6 as a
		// closed mouth and 7 as a repeat of the previous shape.
		LipsyncMap.Add("いきしちにひみぃりイキシチニヒミィリぎじぢびギジヂビ");
		LipsyncMap.Add("うくすつぬふむゆるウクスツヌフムユルゅュぅゥっッヴぐずづぶグズヅブ");
		LipsyncMap.Add("えけせてねへめぇれエケセテネヘメェレげぜでべゲゼデベ");
		LipsyncMap.Add("おこそとのほもよろをオコソトノホモヨロヲょョぉォごぞどぼゴゾドボ");
		LipsyncMap.Add("んン");
		LipsyncMap.Add(",、　。？！…");
		LipsyncMap.Add("-ー");

		//変換元文字列
		lipsyncStr = "";
	}


	/// <summary>
	/// LateUpdate runs after the Animator has updated for the frame, so these weights land on top
	/// of animated values.
	/// </summary>
	void LateUpdate ()
	{
		ExcuteBlink();

		LipsyncCheck();

		HartSizeChack();

	}

	/// <summary>
	/// Real time is scaled by a random factor of 0 to 0.99 each frame, so reaching the threshold
	/// takes about twice its value on average.
	/// </summary>
	private void ExcuteBlink()
	{
		//閾値加算
		blinkThresholdTimer += Time.deltaTime * Random.Range(0,100) / 100f;

		//瞬きの閾値に引っかかったら
		if(blinkThresholdTimer > blinkThreshold)
		{
			// Resetting blinkTimer starts a cycle of two blinkDurationDefault periods: closing in
			// the first, opening in the second, and idle afterwards.
			BlinkStart();
			blinkThresholdTimer = 0;
		}

		//下まぶたを上げていく
		if(blinkTimer < blinkDurationDefault)
		{
			Close();
		}

		//元の位置に戻していく
		if(blinkTimer > blinkDurationDefault && blinkTimer < blinkDurationDefault * 2)
		{
			Open();
		}

		//別に瞬きの経過を見なくても良かったのか、
		blinkTimer += Time.deltaTime;
	}

	//目を閉じていく動き
	private void Close()
	{
		// correctL is the blink offset added to the weight the mesh currently holds.
		float compareL = CalcMaxL();
		float nowWeightL = faceMesh.GetBlendShapeWeight(blinkL);

		float weightL = speedL * Time.deltaTime;

		// Both branches trim the step so that nowWeight + correct lands exactly on the cap; if the
		// sum is already above the cap, the step turns negative to pull it back down.
		if(nowWeightL + correctL > compareL)
		{
			weightL = compareL - nowWeightL - correctL;
		}
		else if(nowWeightL + correctL + weightL > compareL)
		{
			weightL = compareL - nowWeightL - correctL;
		}

		correctL += weightL;

		faceMesh.SetBlendShapeWeight(blinkL , nowWeightL + correctL);

		// The right eye repeats the same steps with its own cap, speed and offset.
		float compareR = CalcMaxR();
		float nowWeightR = faceMesh.GetBlendShapeWeight(blinkR);

		float weightR = speedR * Time.deltaTime;

		if(nowWeightR + correctR > compareR)
		{
			weightR = compareR - nowWeightR - correctR;
		}
		else if(nowWeightR + correctR + weightR > compareR)
		{
			weightR = compareR - nowWeightR - correctR;
		}

		correctR += weightR;

		faceMesh.SetBlendShapeWeight(blinkR , nowWeightR + correctR);
	}

	//目を開いていく動き
	private void Open()
	{

		float compareL = CalcMaxL();
		float nowWeightL = faceMesh.GetBlendShapeWeight(blinkL);

		// Opening steps down at the closing speed, re-clamped to the cap and never taking the
		// total below zero.
		float weightL = -speedL * Time.deltaTime;

		if(nowWeightL + correctL > compareL)
		{
			weightL = compareL - nowWeightL - correctL;
		}

		// Example: a weight of 10, an offset of 5 and a step of −20 would give −5, so the step
		// becomes −15 and the shape lands on 0.
		if(nowWeightL + correctL + weightL < 0)
		{
			weightL = -(nowWeightL + correctL);
		}

		correctL += weightL;

		faceMesh.SetBlendShapeWeight(blinkL , nowWeightL + correctL);


		float compareR = CalcMaxR();
		float nowWeightR = faceMesh.GetBlendShapeWeight(blinkR);

		float weightR = -speedR * Time.deltaTime;

		if(nowWeightR + correctR > compareR)
		{
			weightR = compareR - nowWeightR - correctR;
		}

		if(nowWeightR + correctR + weightR < 0)
		{
			weightR = -(nowWeightR + correctR);
		}

		correctR += weightR;

		faceMesh.SetBlendShapeWeight(blinkR , nowWeightR + correctR);
	}

	private void BlinkStart()
	{
		//初期化
		blinkTimer = 0;
		correctL = 0;
		correctR = 0;

		// With a blink count of 3, rand 0–29 gives a quick 0.2–0.49 wait and resets the count.
		// Rand 30–74 gives a 0.9–1.49 wait and 75–99 gives a 1.5–2.49 wait, and both of these
		// increment the count.
		int rand = Random.Range(0,100);
		//一秒ルール的な
		if(rand < blinkcontinuousCnt * 10)
		{
			blinkcontinuousCnt = 0;
			blinkThreshold = (float)Random.Range(20,50) / 100;
		}
		else if(rand < 75)
		{

			blinkcontinuousCnt++;
			blinkThreshold = (float)Random.Range(90,150) / 100;
		}
		else
		{
			blinkcontinuousCnt++;
			blinkThreshold = (float)Random.Range(150,250) / 100;
		}

		float totalL = CalcMaxL() - faceMesh.GetBlendShapeWeight(blinkL);
		float totalR = CalcMaxR() - faceMesh.GetBlendShapeWeight(blinkR);
		// Speeds are set so that closing from the current weight reaches the cap in exactly
		// blinkDurationDefault; for example, a cap of 100, a weight of 20 and a duration of 0.1
		// give 800 per second.
		speedL = totalL / blinkDurationDefault;
		speedR = totalR / blinkDurationDefault ;
	}



	//左のブレンドシェイプの最大値とってくる
	private float CalcMaxL()
	{
		float calcWeight = 1;
		for(int i = 0;i < eyesBlendShapeL.Count;i++)
		{
			float w = faceMesh.GetBlendShapeWeight(eyesBlendShapeL[i]);
			// Each expression scales the cap by this factor, and the factors multiply. For
			// example, power 40 at weight 50 gives 1 − 60 × 0.5 / 100 = 0.7, so the cap is 70. At
			// weight 100 the factor equals power/100, and power 100 never lowers the cap. The
			// powers list must be at least as long as the index list.
			float f = 1-(100-eyesBlendShapePowersL[i]) * (w / 100) / 100;
			calcWeight *= f;
		}

		return calcWeight * 100;
	}

	//右のブレンドシェイプの最大値とってくる
	private float CalcMaxR()
	{
		// Same calculation for the right eye with its own lists.
		float calcWeight = 1;
		for(int i = 0;i < eyesBlendShapeR.Count;i++)
		{
			float w = faceMesh.GetBlendShapeWeight(eyesBlendShapeR[i]);
			float f = 1-(100-eyesBlendShapePowersR[i]) * (w / 100) / 100;
			calcWeight *= f;
		}

		return calcWeight * 100;

	}

	//リップシンクを始めさせる
	public void setLipsyncString(string str , float duration)
	{
		Debug.Log(str);

		//口パク用文字列の登録
		if(duration > str.Length * 0.2f)
		{
			// Caps the time at 0.2 seconds per character; for example, 5 characters with duration
			// 3 become 1.0 seconds, giving a lipsyncTime of 0.2.
			duration = str.Length * 0.2f;
		}

		lipsyncStr = str;

		//一文字当たりの処理時間
		lipsyncTime = duration / str.Length;

		//強制的に初期化
		syncCounter = 0;
		// A zero timer makes the next LipsyncCheck take the first character immediately.
		currentStrTimer = 0;
		lipsyncIndex = -1;
		beforeLipsyncIndex = -1;
	}

	private void LipsyncCheck()
	{
		//毎フレーム実行したい奴
		SyncExcution();

		//文字の表示が終わった
		if(currentStrTimer > 0)
		{
			return;
		}

		// Each character gets one lipsyncTime slot; the timer is reloaded even when the string is
		// empty, so the empty check repeats once per slot.
		currentStrTimer = lipsyncTime;

		//文字が残っているか
		if(lipsyncStr.Length <= 0)
		{
			lipsyncIndex = -1;
			return;
		}

		beforeLipsyncIndex = lipsyncIndex;

		//次に変換する文字をとる
		var checkStr = lipsyncStr[0];

		//指定文字から次の文字を抜いて指定文字を消す
		lipsyncStr = lipsyncStr.Substring(1);

		// Groups are searched in order, so the first one containing the character wins. Unmatched
		// characters get Random.Range(1,6), which is a group from 1 to 5.
		lipsyncIndex = -1;
		//変換文字を検査する
		for(int i = 0;i < LipsyncMap.Count();i++)
		{
			//この母音の列に含まれている？
			if(LipsyncMap[i].Contains(checkStr))
			{
				//はい
				lipsyncIndex = i;
				break;
			}
		}

		//何にも引っかからなかった
		if(lipsyncIndex == -1)
		{
			//適当に変換する
			lipsyncIndex = Random.Range(1,6);
		}
	}

	/// <summary>
	/// Elapsed time in the slot is lipsyncTime − currentStrTimer. border is the rise time: at least
	/// 0.13 or a quarter slot. bj = 0.75 × lipsyncTime / border scales the peaks down when a slot
	/// is too short to open fully. For example, lipsyncTime 0.2 gives border 0.13 and bj ≈ 1.15,
	/// while 0.1 gives bj ≈ 0.58.
	/// </summary>
	void SyncExcution()
	{
		//文字時間の消化
		currentStrTimer -= Time.deltaTime;

		if(lipsyncIndex == -1)
		{
			return;
		}

		// Group 7 reuses the previous character's group, so a long-vowel mark extends that shape.
		if(lipsyncIndex == 7)
		{
			lipsyncIndex = beforeLipsyncIndex;
			//伸ばす前の音がなければ口は閉じたまま
			if(lipsyncIndex == -1)
			{
				return;
			}
		}

		//リップシンクさせる時間幅
		float time = lipsyncTime - currentStrTimer;

		//リップシンクの立ち上がり、立ち下がり時間
		float border = 0.13f > lipsyncTime / 4 ? 0.13f : lipsyncTime / 4;

		//リップシンクするときのウェイト
		float weight = 100;

		//まずは比較的短い時間で処理させたいからそこのhosei
		float clampTime = lipsyncTime * 0.75f;

		//文字間隔にだいぶ余裕ある場合は口閉じるタイミング入れねぇ感じで
		float bj = clampTime / border;

		//全キーを一旦止める
		for(int i = 0;i < LipsyncKeys.Count;i++)
		{
			// Every key is zeroed first, so only the shapes written below stay visible this frame.
			faceMesh.SetBlendShapeWeight(LipsyncKeys[i] , 0);
		}


		//立ち上がり処理
		if(time < lipsyncTime / 4 && beforeLipsyncIndex != -1 && beforeLipsyncIndex != 6 && beforeLipsyncIndex != 5)
		{
			// During the first quarter, the previous shape is held at half weight if it matches
			// the new one; otherwise it fades linearly to zero. For example, with bj ≥ 1 and f 0.5
			// it gives 50 − 25 = 25.
			float f = time / (lipsyncTime / 4);
			//次の処理と口の開き方が同じなら立ち下がりの変化が起こらない条件
			if(beforeLipsyncIndex == lipsyncIndex)
			{
				if(bj < 1)
				{
					faceMesh.SetBlendShapeWeight(LipsyncKeys[beforeLipsyncIndex] , (border / border) * (weight / 2) * bj );
				}
				else
				{
					faceMesh.SetBlendShapeWeight(LipsyncKeys[beforeLipsyncIndex] , (border / border) * (weight / 2) );
				}
			}
			else
			{
				if(bj < 1)
				{
					faceMesh.SetBlendShapeWeight(LipsyncKeys[beforeLipsyncIndex] , ((border / border) * (weight / 2) * bj) - f * (weight * bj / 2));
				}
				else
				{
					faceMesh.SetBlendShapeWeight(LipsyncKeys[beforeLipsyncIndex] , ((border / border) * (weight / 2)) - f * (weight / 2) );
				}
			}
		}
		else
		{
			// After the first quarter, the previous shape is dropped for the rest of this slot.
			beforeLipsyncIndex = -1;
		}


		// Groups 5 and 6 leave every key at zero, closing the mouth.
		if(lipsyncIndex == 6 || lipsyncIndex == 5)
		{
			return;
		}
		//テキスト半分くらいまでは時間に応じてウェイトを上げる
		if(time < border && time < lipsyncTime * 0.75f)
		{
			// For short slots the rise is cut off at 0.75 × lipsyncTime. With lipsyncTime 0.1 it
			// stops at 0.075/0.13 × 100 ≈ 58, which equals 100 × bj, so the fall below starts from
			// the same value.
			faceMesh.SetBlendShapeWeight(LipsyncKeys[lipsyncIndex] , (time / border) * weight);
		}
		else if(time < 3 * lipsyncTime / 4)
		{
			//静止画的なノリ
			faceMesh.SetBlendShapeWeight(LipsyncKeys[lipsyncIndex] , (border / border) * weight );
		}
		else
		{
			//テキスト終了間際(1/4)なら
			float f = (time - 3 * lipsyncTime / 4) / (lipsyncTime / 4);

			// The last quarter falls from the peak to half of it, where the peak is 100 × bj when
			// bj < 1.
			if(bj < 1)
			{
				faceMesh.SetBlendShapeWeight(LipsyncKeys[lipsyncIndex] , ((border / border) * weight * bj) - f * (weight * bj / 2));
			}
			else
			{
				faceMesh.SetBlendShapeWeight(LipsyncKeys[lipsyncIndex] , ((border / border) * weight) - f * (weight / 2));
			}
		}
	}


	private void HartSizeChack()
	{
		if(hart != null)
		{
			// Keeps the source at the current sound effect volume and its audible range at twice
			// the local x scale.
			hart.volume = AudioManager.Instance.seVolume;
			hart.maxDistance = transform.localScale.x * 2;
		}
	}
}
