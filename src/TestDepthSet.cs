/*
 * Puts the renderer at the very back of the "Unit" sorting layer when it starts.
 */
using UnityEngine;

public class TestDepthSet : MonoBehaviour
{


    // Use this for initialization
    void Start()
    {

        GetComponent<Renderer>().sortingLayerName = "Unit";
        GetComponent<Renderer>().sortingOrder = -29999;
    }
	
	void Call()
	{
	
	}
}
