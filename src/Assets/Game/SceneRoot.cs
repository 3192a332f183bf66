/*
 * Swaps whole scenes built from prefabs under Resources/Prefabs/Scene/ beneath one parent, keeping
 * one live scene object at a time. LoadScene destroys the old object, first saving its dayTime
 * into the player data when it belongs to the slot that was current when it loaded. It then
 * instantiates the new prefab and hands it to the overlay canvas. The change methods wrap
 * LoadScene in a coroutine that fades to black for about a second, swaps, optionally fades back,
 * waits another second and then calls InputManager.ResetAllRock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SceneRoot : MonoBehaviour {
	public static SceneRoot Instance;

	[SerializeField]
	bool loadDefaultScene;
	public string defaultSceneName;

	public Transform sceneRoot;
	public Image blackOut;
	public OverScreenCanvas overScreenCanvas;

	string nowSceneName;
	string beforeSceneName;
	GameObject nowSceneObj;
	const string path = "Prefabs/Scene/";
	int currentDatanum;
	public bool isTryal;
	void Start () {
		// Instance is assigned in Start, not Awake, so it is null for code that runs before this
		// Start.
		Instance = this;
		if (loadDefaultScene) {
			LoadScene (defaultSceneName);
		}
	}
	public void LoadScene (string sceneName) {
		if(nowSceneName!=""){
		beforeSceneName=nowSceneName;
		}
		if (nowSceneObj != null) {
			if (nowSceneObj.GetComponent<GameScene> ()) {
				if (nowSceneObj.GetComponent<GameScene> ().lightControl) {
					// Comparing slot numbers stops dayTime from being written into a different
					// slot after a load switched slots while this scene was up.
					if (currentDatanum == PlayerData.Instance.DataNum) {
						PlayerData.Instance.RegistToUser ("dayTime", (nowSceneObj.GetComponent<GameScene> ().dayTime % 1440).ToString ());
					}
				
				}
			}

			Destroy (nowSceneObj);
		}
		GameObject obj = Instantiate (Resources.Load (path + sceneName)) as GameObject;
		obj.transform.SetParent (sceneRoot);
		nowSceneName = sceneName;
		nowSceneObj = obj;
		overScreenCanvas.scene = nowSceneObj.GetComponent<SceneBase> ();
		currentDatanum = PlayerData.Instance.DataNum;
	}
	public void SceneChange (string nextSceneName) {
		StartCoroutine (InnerSceneChange (nextSceneName));
	}
	public void ReloadScene () {
		StartCoroutine (InnerSceneChange (nowSceneName));
	}
	public void ReloadSceneWithOutBlackOutIn () {
		StartCoroutine (InnerSceneChangeWithOutBlackOutIn (nowSceneName));
	}
	/// <summary>
	/// Records the world number in the player data before starting the change, and looks up the
	/// prefab name by ID in MasterData.worldMaster.
	/// </summary>
	public void SceneChange (int sceneID, bool isBlackOutClear = true) {
		PlayerData.Instance.playerWorldNum = sceneID;
		PlayerData.Instance.RegistToUser ("world", sceneID.ToString ());
		StartCoroutine (InnerSceneChange (MasterData.instance.worldMaster [sceneID].prefabName, isBlackOutClear));
	}

	// Update is called once per frame
	void Update () {

	}
	IEnumerator InnerSceneChange (string nextSceneName, bool isBlackOutCrear = true) {
		float duration = 1.0f;
		OverScreenCanvas.instance.StartBlackOut (1f);
		while (duration > 0) {
			duration -= Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}
		LoadScene (nextSceneName);
		if (isBlackOutCrear) {
			OverScreenCanvas.instance.EndBlackOut (1f);
		}
		duration = 1f;
		while (duration > 0) {
			duration -= Time.deltaTime;
			if (duration < 0)
				duration = 0;
			yield return new WaitForEndOfFrame ();
		}
		InputManager.instance.ResetAllRock();

	}
	IEnumerator InnerSceneChangeWithOutBlackOutIn (string nextSceneName) {
		float duration = 1.0f;
		while (duration > 0) {
			duration -= Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}
		LoadScene (nextSceneName);
		OverScreenCanvas.instance.EndBlackOut (1f);
		duration = 1f;
		while (duration > 0) {
			duration -= Time.deltaTime;
			if (duration < 0)
				duration = 0;
			yield return new WaitForEndOfFrame ();
		}
		InputManager.instance.ResetAllRock();
	}
}
