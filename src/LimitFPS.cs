/*
 * Caps the frame rate by busy-waiting at the end of each Update until 1/frameRate seconds of real
 * time have passed since the previous frame. Keypad minus and plus change the cap by 10 within 1
 * to 120, and OnGUI shows the current cap.
 */
using UnityEngine;
using System;
[Serializable]
public class LimitFPS : MonoBehaviour {
	public int frameRate;
	private float oldTime;
	private float deltaTime;
	private float curTime;
	public LimitFPS() {
		frameRate = 60;
	}
	public virtual void Start() {
		deltaTime = 1.0F / frameRate;
		oldTime = Time.realtimeSinceStartup;
	}
	public virtual void Update() {
		if (Input.GetKeyDown(KeyCode.KeypadMinus)) frameRate -= 10;
		if (Input.GetKeyDown(KeyCode.KeypadPlus)) frameRate += 10;
		frameRate = Mathf.Clamp(frameRate,1,120);
		deltaTime = 1.0F / frameRate;
		curTime = Time.realtimeSinceStartup;
		while(curTime - oldTime < deltaTime) curTime = Time.realtimeSinceStartup;
		oldTime = Time.realtimeSinceStartup;
	}
	public virtual void OnGUI() {
		GUI.Label(new Rect(0,0,100,30),"Max FPS: " + frameRate);
	}
}
