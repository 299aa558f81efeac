/*
 * Logs when the component is constructed and again in Awake, with the object name.
 */
using UnityEngine;

public class MomentOfCreate : MonoBehaviour
{
    public string suffix = string.Empty;
	// Use this for initialization
	public MomentOfCreate()
    {
        Debug.Log("Create: \n" + suffix);
    }

    void Awake()
    {
        Debug.Log("Awake: \n" + transform.name + '-' + suffix);
    }
	

}
