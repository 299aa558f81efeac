/*
 * Keeps a fixed-size ring of Count clones of PooledObject for a scrolling list, each named with an
 * "_index" suffix. UpdateFirstElement and UpdateLastElement rotate the array by one and move the
 * recycled element to the matching end of the sibling order, so the array order and the transform
 * order stay in step. ResetElementsOrder restores creation order by reading the name suffixes.
 * GetFirst and GetLast return values cached by SetExtremeObjects, which CreatePool does not call.
 */
using System.Linq;
using UnityEngine;

public class UINewPool : MonoBehaviour
{

    [SerializeField]
    protected MonoBehaviour PooledObject;
    private MonoBehaviour[] _pooledObjects;
    private MonoBehaviour _firstObject;
    private MonoBehaviour _lastObject;
    [SerializeField]
    protected int _count = 10;

    public int Count
    {
        get { return _count; }
    }

    public T GetFirst<T>() where T : MonoBehaviour
    {
        return _firstObject as T;
    }

    public T GetLast<T>() where T : MonoBehaviour
    {
        return _lastObject as T;
    }

    public T[] GetPooledObjects<T>() where T : MonoBehaviour
    {
        // Cast throws InvalidCastException if any pooled element is not a T.
        return _pooledObjects.Cast<T>().ToArray();
    }

    public MonoBehaviour this[int i]
    {
        get { return _pooledObjects[i]; }
    }


    public void CreatePool<T>(GameObject parentTransform) where T : MonoBehaviour
    {
        _pooledObjects = new MonoBehaviour[Count];

        for (int i = 0; i < Count; i++)
        {
            var obj = NGUITools.AddChild(parentTransform, PooledObject.gameObject);
            obj.name = PooledObject.gameObject.name + "_" + i;
            // GetComponent returns null when the prefab lacks a T, which leaves a null entry that
            // the later rotation and lookup methods would dereference.
            _pooledObjects[i] = obj.GetComponent<T>();
        }
    }

    public void ResetElementsOrder()
    {
        MonoBehaviour[] objectsArray = new MonoBehaviour[Count];
        for (int i = 0; i < objectsArray.Length; i++)
        {
            // Finds elements by the "_" + index suffix given in CreatePool;
            // names must stay unique per index.
            objectsArray[i] = _pooledObjects.First(c => c.name.EndsWith("_" + i));
            objectsArray[i].transform.SetSiblingIndex(i);
        }
        _pooledObjects = objectsArray;
        SetExtremeObjects();
    }

    public void SetExtremeObjects()
    {
        _firstObject = _pooledObjects.First();
        _lastObject = _pooledObjects.Last();
    }

    public void UpdateFirstElement()
    {
        var tempObj = _pooledObjects.First();
        // Example: [A, B, C] becomes [B, C, A], and A moves to the end of the sibling order.
        for (int i = 0; i < Count - 1; i++)
        {
            _pooledObjects[i] = _pooledObjects[i + 1];
        }
        _pooledObjects[Count - 1] = tempObj;
        tempObj.transform.SetAsLastSibling();
        SetExtremeObjects();
    }

    public void UpdateLastElement()
    {
        var tempObj = _pooledObjects.Last();
        // Example: [A, B, C] becomes [C, A, B], and C moves to the front of the sibling order.
        for (int i = Count - 1; i > 0; i--)
        {
            _pooledObjects[i] = _pooledObjects[i - 1];
        }
        _pooledObjects[0] = tempObj;
        tempObj.transform.SetAsFirstSibling();
        SetExtremeObjects();
    }
}
