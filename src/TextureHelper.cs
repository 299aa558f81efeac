/*
 * Holds an inspector-assigned water material and defines no behaviour.
 */
using UnityEngine;

public class TextureHelper : MonoBehaviour {
	public Material waterMat;
}
