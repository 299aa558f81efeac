using UnityEngine;

public class WaterFallTest : MonoBehaviour {
	public Material waterMat;
	public float speed;
	public string texName = "_MainTex";

	float val;

	// Update is called once per frame
	void Update () {
		val += speed * Time.deltaTime;
		var x = Mathf.Repeat (val, 1f);
		waterMat.SetTextureOffset(texName, new Vector2(x, 0));
	}
}
