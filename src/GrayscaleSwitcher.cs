/*
 * Puts the assigned material on a UI2DSprite when IsGray is set true, and clears the material when
 * it is set false.
 */
using UnityEngine;

public class GrayscaleSwitcher : MonoBehaviour {
    [SerializeField]
    private UI2DSprite ui2dSprite;
    [SerializeField]
    private Material material;
    public bool IsGray {
        set { 
                if(ui2dSprite != null){
                    ui2dSprite.material = value ? material : null;
                    // Turning the sprite off and back on re-registers the widget, so it picks up
                    // the new material.
                    ui2dSprite.enabled = false;
                    ui2dSprite.enabled = true;
                }
             }
    }
} 
