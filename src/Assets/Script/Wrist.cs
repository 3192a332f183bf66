using UnityEngine;

//ターゲットが丸まってきたら追従させる
public class Wrist : MonoBehaviour
{
	//ターゲット
	[SerializeField]
	Transform target;

	//追従度
	[SerializeField]
	float rate;

	//ターゲットの初期値
	Vector3 targetStartRotation;

	//メッシュの初期値
	Vector3 thisStartRotation;


	// Use this for initialization
	void Start ()
	{
		targetStartRotation = target.localRotation.eulerAngles;
		thisStartRotation = this.transform.localRotation.eulerAngles;
	}
	
	// Update is called once per frame
	void Update ()
	{
		//差分を計算
		float def = Mathf.DeltaAngle(targetStartRotation.y, target.localRotation.eulerAngles.y) * rate;

		//回転させて全力で丸める
		this.transform.localRotation = Quaternion.Euler(
			this.transform.localRotation.eulerAngles.x ,
			thisStartRotation.y + def ,
			this.transform.localRotation.eulerAngles.z);
	}
}
