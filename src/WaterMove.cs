/*
 * Scrolls a material's texture sideways each frame at a set speed.
 */
using UnityEngine;

// Moving texture throw time
public class WaterMove : MonoBehaviour {
    public Material waterMat;
    public float speed;
    private float val;
    public string texName = "_MainTex";

    void Update () {
        val += (speed * Time.deltaTime);
        // Wraps the offset into [0,1); for example, val 2.3 gives 0.3.
        float currVal = Mathf.Repeat(val,1);
        waterMat.SetTextureOffset (texName, new Vector2(currVal, 0));
    }
}
