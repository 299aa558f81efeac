/*
 * Exposes scene-assigned outline and falling-sprite materials and a main font, located through
 * FindObjectOfType on first instance access.
 */
using UnityEngine;

public class MaterialManager : MonoBehaviour {

    private static MaterialManager _instance;
    public static MaterialManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<MaterialManager>();

            return _instance;
        }
    }

    public Material outlineMaterial;
    public Material fallingSpriteMaterial;

    public Font mainFont;

}
