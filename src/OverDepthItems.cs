using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OverDepthItems : MonoBehaviour
{
    private static OverDepthItems _instance;

    public static OverDepthItems instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<OverDepthItems>();
            return _instance;
        }
    }

    private GameObject existingItem;

    OverDepthItems()
    {
    }

    public void SetActive(bool state)
    {
        gameObject.SetActive(state);
    }

    /// <summary>
    /// Starts hidden; it is made visible when items are shown on it.
    /// </summary>
    void Awake()
    {
        _instance = this;
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Записывает последний объект появившийся в области отображения OverDepthItems
    /// </summary>
    /// <param name="go"></param>
    public void LastObjectSpawned(GameObject go)
    {
        // Only the first spawn starts the watcher. Later spawns just replace the watched object,
        // so the wait lasts until the newest one is gone.
        if (existingItem == null)
        {
            existingItem = go;
            StartCoroutine(CheckIfObjectPresentInHierarchy(go));
        }
        else
        {
            existingItem = go;
        }
    }
    /// <summary>
    /// Ждёт, пока последний объект не будет уничтожен, затем скрывает OverDepthItems, если в нём не осталось дочерних объектов.
    /// </summary>
    public IEnumerator CheckIfObjectPresentInHierarchy(GameObject go)
    {
        // Polls every half second. Unity's overloaded null check turns true once the object is
        // destroyed.
        while (existingItem != null)
            yield return new WaitForSeconds(0.5f);
        CheckIfSomethingExistsInObject();
    }

    private void CheckIfSomethingExistsInObject()
    {
        List<GameObject> list = new List<GameObject>();
        foreach (Transform child in transform)
        {
            list.Add(child.gameObject);
        }
        // Stays visible while any child remains; it hides only when empty.
        if (list.Count == 0)
            gameObject.SetActive(false);
    }
    /// <summary>
    /// Проверяет, есть ли в OverDepthItems дочерние объекты.
    /// </summary>
    public bool CheckIfOverdepthContaints()
    {
        if (transform.childCount > 0)
            return true;
        return false;
    }
}
