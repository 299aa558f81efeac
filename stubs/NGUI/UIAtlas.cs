// Stand-in for NGUI's UIAtlas: the sprite sheet that a UISprite names its sprite in (art is not loaded here).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
