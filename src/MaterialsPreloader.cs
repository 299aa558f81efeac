/*
 * Holds an array of materials assigned in the inspector; it has no behaviour of its own.
 */
using UnityEngine;

public class MaterialsPreloader : MonoBehaviour
{
    public Material[] materials;

}
