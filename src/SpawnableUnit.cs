/*
 * Registers with SpawnManager using the sid of the Unit on the same object at Start, and
 * unregisters on destroy.
 */
using UnityEngine;

public class SpawnableUnit : MonoBehaviour, ISpawnable
{
	int sid;
	void Start()
	{
		sid = GetComponent<Unit>().sid;
		AddToSpawner();
	}

	public void AddToSpawner()
	{
        SpawnManager.instance.AddUnitToList(this);
	}
    
    public void Remove()
    {
        SpawnManager.instance.RemoveUnitFromList(this);
    }
    
    public int GetSid()
    {
		return sid;
	}

    public void SpawnInit() { }

	void OnDestroy()
	{
		// Removal is skipped when no SpawnManager instance exists.
		if(SpawnManager.instance != null)
		{
			Remove();
		}
	}
}
