using UnityEngine;

public class WaterFallTestXY : MonoBehaviour {
	public Material waterMat;
	public Vector2 speed;
	public string texName = "_MainTex";

	Vector2 valXY;

	// Update is called once per frame
	void Update () {
		valXY.x += speed.x * Time.deltaTime;
		var x = Mathf.Repeat (valXY.x, 1f);

		valXY.y += speed.y * Time.deltaTime;
		var y = Mathf.Repeat (valXY.y, 1f);
		waterMat.SetTextureOffset(texName, new Vector2(x, y));
	}
}
