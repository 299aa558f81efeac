using UnityEngine;

/// <summary>
/// Atlas sprite drawn with its own copy of the atlas material, so its shader (normal or gray) can
/// change without touching the other sprites of the atlas.
/// </summary>
public class UIShaderSprite : UISprite
{
	public void ReapplyShader(Shader shader)
	{
		Material source = material;
		material = source != null ? new Material(source) : new Material(shader);
		material.shader = shader;
		this.shader = shader;
	}
}
