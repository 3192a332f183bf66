/*
 * Turns this transform toward target every LateUpdate, measuring direction from viewPoint or, when
 * ignoreVewPoint is set, from this transform itself. A helper object created under the same parent
 * follows the target's world position. speed is the fraction of the remaining angle covered each
 * frame, so 1 snaps to the target and 0 never turns.
 */
using UnityEngine;

public class MyLookAt : MonoBehaviour
{
	public Transform target;
	public Transform viewPoint;
	private Transform MyLookAtLocalTarget;

	[SerializeField]
	//顔を回転させる時に無視する視点
	private bool ignoreVewPoint;

	//回転速度
	[SerializeField , Range(0.0f,1.0f)]
	private float speed;

	// Use this for initialization
	void Start ()
	{
		GameObject obj = new GameObject("MyLookAtLocalTarget");
		MyLookAtLocalTarget = obj.transform;
		MyLookAtLocalTarget.transform.SetParent( this.transform.parent );
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		MyLookAtLocalTarget.transform.position = target.transform.position;

		Vector3 direction = MyLookAtLocalTarget.transform.position - viewPoint.position;

		if(ignoreVewPoint)
		{
			direction = MyLookAtLocalTarget.transform.position - this.transform.position;
		}

		//ワールド内でのdirectionのベクトルの方向
		Quaternion rotation = Quaternion.LookRotation( direction );

		//ターゲットに向いて欲しい
		transform.rotation = Quaternion.Slerp( transform.rotation , rotation , speed );
	}
}
