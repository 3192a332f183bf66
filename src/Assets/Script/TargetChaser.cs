/*
 * Moves this transform after target every Update. In world mode it copies the target's position
 * unless paused. In local mode it takes the target's position on the chosen axes, then limits its
 * local offset to a sphere of radius maxDistance × weight and optionally to a box. For example,
 * maxDistance 2 and weight 0.5 give radius 1, so a local offset (3,0,4) becomes (0.6,0,0.8).
 */
using UnityEngine;

public class TargetChaser : MonoBehaviour
{
	public Transform target;

	public bool isLocalChase;

	[SerializeField]
	private float maxDistance;

	//どれだけ追従するか(1.0で追従しきる、0.0で追従なし)
	[SerializeField , Range(0.0f,1.0f)]
	private float weight;

	public enum Axis
	{
		xz,
		xy,
		yz,
		all
	}

	//ターゲットの追従する軸
	[SerializeField]
	private Axis targetAxis;

	[SerializeField]
	private bool pause;

	//制約をかける：実際ありよな
	[SerializeField]
	private bool withConstRaint;

	[SerializeField]
	private Vector3 constRaintRectStart;

	[SerializeField]
	private Vector3 constRaintRectEnd;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		//まぁ見失っちゃったらよ
		if(target != null)
		{
			//追跡対象のワールド空間座標をくっつけるのとちがう、最大移動値までローカルに追跡させる
			if(isLocalChase)
			{
				LocalAxis();
			}
			else if(!pause)
			{
				this.transform.position = target.position;
			}
		}
	}

	void LocalAxis()
	{
		//大き制限値が無かったら追っかけっこやめる
		if(maxDistance * weight <= 0)
		{
			// A zero radius, from either maxDistance or weight, pins the object at its parent's
			// origin.
			this.transform.localPosition = Vector3.zero;
			return;
		}

		//ターゲットをストップさせる場合初期化
		if(!pause)
		{
			// When not paused, the offset restarts from the parent's origin, so axes not copied
			// below take the origin's world value; when paused, they keep the previous frame's
			// value.
			this.transform.localPosition = Vector3.zero;
		}
		//親は全部常にくっつける
		if(targetAxis == Axis.all)
		{
			// With Axis.all the full world position is copied before the clamps.
			this.transform.position = target.position;
		}
		if(targetAxis == Axis.xz)
		{
			this.transform.position = new Vector3(target.position.x,this.transform.position.y,target.position.z);
		}
		if(targetAxis == Axis.xy)
		{
			this.transform.position = new Vector3(target.position.x,target.position.y,this.transform.position.z);
		}
		if(targetAxis == Axis.yz)
		{
			this.transform.position = new Vector3(this.transform.position.x,target.position.y,target.position.z);
		}

		//ローカルが全力フレンドするとは限らんぜよ
		if(Vector3.Magnitude(this.transform.localPosition) >  maxDistance * weight)
		{
			//長さ込みでベクトルを生成するのと違う
			this.transform.localPosition = Vector3.Normalize(this.transform.localPosition) * (maxDistance * weight);
		}


		//本当は色々やるといいんだけどね
		//制約かけまーす
		if(withConstRaint)
		{
			// The box clamp runs after the sphere clamp, per axis in local space; for example,
			// with start (−1,0,−1) and end (1,0,1), an offset (0.6,0.3,0.8) becomes (0.6,0,0.8).
			float cX = this.transform.localPosition.x < constRaintRectStart.x ? constRaintRectStart.x : this.transform.localPosition.x;
			float cY = this.transform.localPosition.y < constRaintRectStart.y ? constRaintRectStart.y : this.transform.localPosition.y;
			float cZ = this.transform.localPosition.z < constRaintRectStart.z ? constRaintRectStart.z : this.transform.localPosition.z;

			cX = cX > constRaintRectEnd.x ? constRaintRectEnd.x : cX;
			cY = cY > constRaintRectEnd.y ? constRaintRectEnd.y : cY;
			cZ = cZ > constRaintRectEnd.z ? constRaintRectEnd.z : cZ;

			this.transform.localPosition = new Vector3(cX,cY,cZ);
		}

	}
}
