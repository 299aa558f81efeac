using UnityEngine;

/// <summary>
/// Mirrors RequireAttached; removing one while the other stays is blocked by the editor.
/// </summary>
[RequireComponent( typeof(RequireAttached))]
public class RequireToAttach : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
}
