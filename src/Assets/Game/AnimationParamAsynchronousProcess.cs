using System;
using UnityEngine;

/// <summary>
/// Runs updateAction every frame; it must be assigned before the first Update, or Invoke throws.
/// </summary>
public class AnimationParamAsynchronousProcess : MonoBehaviour {

	public Action updateAction;
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		updateAction.Invoke ();
	}
}
