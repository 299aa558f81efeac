/*
 * Holds a list of pooled GameObjects and treats it as a ring. Instead of reordering the list, it
 * moves the first and last markers. SetExtremeObjects must run after CreatePool to set the
 * markers. Each GetPooledObjects call then recycles one end: it hands that object back and makes
 * it the opposite end. GetSortedList reads the ring in order starting at First.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIObjectsPool : MonoBehaviour
{

    public GameObject pooledObject;
    public List<GameObject> pooledObjects;
    public int pooledAmount = 10;
    private GameObject first;
    public GameObject First
    {
        get { return first; }
    }

    private GameObject last;
    public GameObject Last
    {
        get { return last; }
    }

    public List<GameObject> GetSortedList()
    {
        List<GameObject> orderedList = new List<GameObject>();

        // IndexOf returns -1 when First is unset or not in the list; Max clamps that to 0, so the
        // list comes back in its stored order.
        int firstObjNum = Mathf.Max(0, pooledObjects.IndexOf(First));
        for (int i = firstObjNum; i < pooledObjects.Count; i++)
        {
            orderedList.Add(pooledObjects[i]);
        }

        for (int i = 0; i < firstObjNum; i++)
        {
            orderedList.Add(pooledObjects[i]);
        }

        return orderedList;
    }

    public void CreatePool(GameObject parent)
    {
        // Appends to pooledObjects without clearing it, so each call adds pooledAmount more
        // objects.
        for (int i = 0; i < pooledAmount; i++)
        {
            GameObject obj = NGUITools.AddChild(parent, pooledObject);
            pooledObjects.Add(obj);
            obj.name = "PoolObject " + i;
        }
    }

    public void SetExtremeObjects()
    {
        first = pooledObjects.First();
        last = pooledObjects.Last();
    }

    public GameObject GetPooledObjects(bool getFirst)
    {
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            if (getFirst)
            {
                if (pooledObjects[i] == first)
                {
                    // Example: with [A, B, C], first A and last C, this returns A and leaves first
                    // B and last A. The wrap below handles a marker on the final index.
                    last = first;
                    if (i + 1 == pooledObjects.Count)
                        first = pooledObjects[0];
                    else
                        first = pooledObjects[i + 1];

                    return last;
                }
            }
            else
            {
                if (pooledObjects[i] == last)
                {
                    first = last;
                    if (i - 1 == -1)
                        last = pooledObjects[pooledObjects.Count - 1];
                    else
                        last = pooledObjects[i - 1];

                    return first;
                }
            }

        }
        // Reached only when the requested marker is not in the list, for example before
        // SetExtremeObjects has run.
        return null;
    }
}
