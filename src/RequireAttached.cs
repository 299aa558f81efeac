using UnityEngine;

/// <summary>
/// Each of the pair requires the other, so adding either one adds both.
/// </summary>
[RequireComponent( typeof(RequireToAttach))]
public class RequireAttached : MonoBehaviour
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
