/*
 * Sizes this canvas to 550 units high and as wide as the screen's aspect ratio gives, then moves
 * it onto the player's canvas anchor. Until it has an anchor, it tries every frame to take one
 * from the scene's player, which also links the player back to this canvas. Once the anchor is
 * set, it follows only with isFollow on and outside VR.
 */
using UnityEngine;

public class PlayerScreenCanvas : MonoBehaviour {
	public static PlayerScreenCanvas instance;
	public Transform followTarget;
	public bool isFollow;
	public SceneBase scene;
	Vector3 startScale;
	void Start () {
		instance = this;
		startScale=this.transform.localScale;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		float ratio=(float)Screen.width/(float)Screen.height;
		this.gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (550 * ratio,550);
		if (followTarget == null) {
			Forrow ();
		}
		if (isFollow) {
			if (!InputManager.isVR) {
				Forrow ();
			}
		}
	}
	public void Forrow () {
		if (followTarget == null) {
			if (scene == null) {
				return;
			}
			if (scene.player == null) {
				return;
			}
			followTarget=scene.player.playerCanvasPosition;
			scene.player.canvas=this;
		}
		this.transform.position = followTarget.position;
		this.transform.rotation = followTarget.rotation;
		// Scale follows the player's world scale on x, applied to the scale recorded at Start.
		this.transform.localScale = startScale*scene.player.transform.lossyScale.x;
	}
	public void Test () {
		Debug.Log (Screen.width);
		Debug.Log (Screen.height);
		float ratio=(float)Screen.width/(float)Screen.height;
		this.gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (500 * ratio,500);
	}

}
