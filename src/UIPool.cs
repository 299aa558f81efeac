/*
 * Reuses instances of one UI prefab across refresh cycles. CreatePool must run first. Get then
 * hands out objects in order, activating each one and growing the pool when it runs out. ResetPool
 * deactivates the objects not handed out in the current cycle and rewinds to the start.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPool
{
    private GameObject pattern;
    private List<GameObject> pooledObjects;
    private int currentIndex;

    public int Count
    {
        get { return pooledObjects.Count; }
    }

    public T Get<T>() where T : MonoBehaviour
    {
        //If need some more  objects
        if (currentIndex >= Count)
        {
            AddNewElement(currentIndex);
        }

        T neededObject = pooledObjects[currentIndex].GetComponent<T>();
        if (!neededObject.gameObject.activeInHierarchy)
        {
            neededObject.gameObject.SetActive(true);
        }
        currentIndex++;

        return neededObject;
    }

    private void AddNewElement(int index)
    {
        // New elements are created as children of the main UI camera's object.
        GameObject newElement = NGUITools.AddChild(UICamera.mainCamera.gameObject, pattern);
        pooledObjects.Add(newElement);
    }
    
    public void CreatePool(GameObject patternObject, int count = 1)
    {
        pattern = patternObject;
        pooledObjects = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            AddNewElement(i);
        }
    }

    public void ResetPool()
    {
        // Only the elements from currentIndex onward are hidden; the ones handed out stay active
        // and are reused by the next Get calls. Example: a pool of 5 after 3 Gets hides elements 3
        // and 4.
        for (int i = currentIndex; i < Count; i++)
        {
            pooledObjects[i].SetActive(false);
        }
        currentIndex = 0;
    }
}
