/*
 * Sways a material's texture back and forth. For rightTime seconds the offset moves by rightSpeed
 * per second, then for leftTime seconds by minus leftSpeed, and the two phases alternate. Each
 * axis is wrapped into [0,1) before the offset is written to texName.
 */
using UnityEngine;

public class TextureOffsetXYWave : MonoBehaviour {
	private enum WaveState {
		Right,
		Left
	}

	public Material waterMat;
	public Vector2 startOffset;
	public float rightTime = 0.5f;
	public float leftTime = 0.5f;
	public Vector2 rightSpeed;
	public Vector2 leftSpeed;
	public string texName = "_MainTex";

	private Vector2 curOffset;
	private float curTime;

	private WaveState curState;

	void Start() {
		curState = WaveState.Right;

		curOffset = startOffset;
	}

	// Update is called once per frame
	void Update() {
		curTime += Time.deltaTime;

		var d = Time.deltaTime;

		var maxTime = curState == WaveState.Right ? rightTime : leftTime;
		// A phase ends once curTime passes its duration, and the time past the limit is dropped
		// rather than carried into the next phase.
		if (curTime > maxTime) {
			curTime = 0.0000001f;
			curState = curState == WaveState.Right ? WaveState.Left : WaveState.Right;
		}

		if (curState == WaveState.Right) {
			curOffset.x += rightSpeed.x * d;
			curOffset.y += rightSpeed.y * d;
		} else {
			curOffset.x -= leftSpeed.x * d;
			curOffset.y -= leftSpeed.y * d;
		}

		curOffset.x = Mathf.Repeat(curOffset.x, 1f);
		curOffset.y = Mathf.Repeat(curOffset.y, 1f);

		waterMat.SetTextureOffset(texName, new Vector2(curOffset.x, curOffset.y));
	}
}
