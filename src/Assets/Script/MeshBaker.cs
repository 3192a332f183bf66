/*
 * Rebuilds a MeshCollider from the skinned mesh on this GameObject, either every interval seconds
 * or on the next Update after Bake is called. Each rebuild destroys the previous baked mesh first,
 * and Hide clears and deactivates the collider until the next rebuild turns it on again.
 */
using UnityEngine;

public class MeshBaker : MonoBehaviour
{
	public float interval;
	public MeshCollider colider;

	private MeshCollider meshCollider;
	private SkinnedMeshRenderer skinnedMeshRenderer;
	private Mesh bakedMesh;
	private bool reload;
	public bool skipScaleFit;
	private float counter;

	// Use this for initialization
	void Start ()
	{
		meshCollider = GetComponent<MeshCollider>();
		skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
	}

	public void Bake()
	{
		reload = true;
	}

	public void Hide()
	{
		colider.sharedMesh = null;
		Destroy(bakedMesh);
		colider.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		counter+=Time.deltaTime;

		if(counter >= interval && interval > 0)
		{
			reload = true;
			counter = 0;
		}

		if(reload)
		{
			reload = false;
			Vector3 lossyScale = this.transform.lossyScale;

			Destroy(bakedMesh);
			bakedMesh = new Mesh();
			skinnedMeshRenderer.BakeMesh(bakedMesh);
			colider.sharedMesh = null;
			colider.sharedMesh = bakedMesh;

			//コライダく〜んってそれらしいマーク出すから、バケた結果スケール掛かってたら担保をとけ
			if(!skipScaleFit)
			{
				// Only lossyScale.x is used, so uniform scale is assumed; for example, a scale of
				// 2 sets the collider's local scale to 0.5.
				colider.transform.localScale = Vector3.one / lossyScale.x;
			}
			colider.gameObject.SetActive(true);
		}
	}
}
