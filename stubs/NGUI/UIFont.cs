// Stand-in for NGUI's UIFont: a bitmap font that labels use (glyphs are not loaded here).
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
