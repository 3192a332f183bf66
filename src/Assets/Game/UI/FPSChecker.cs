using UnityEngine;
using UnityEngine.UI;

public class FPSChecker : MonoBehaviour {
    [SerializeField]
    Text text;
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Uses only the last frame's time, rounded up, e.g. 0.016 s shows 63FPS.
        float fps = Mathf.Ceil(1.0f / Time.deltaTime);
        text.text = fps.ToString()+"FPS";
	}
}
