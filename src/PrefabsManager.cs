/*
 * Keeps a cache of unit prefabs keyed by integer sid and territory prefabs keyed by string sid,
 * alongside UI and sample prefabs assigned in the inspector. The cache is filled only through
 * AddUnit and AddTerritory, because both dictionaries are private. The TryLoadUnit overloads call
 * back at once when the unit prefab is already cached. Otherwise they start a coroutine that waits
 * for AssetBundleLoader.AddToPrefabsManager with PrefabsType.Unit and then calls back. GetUnit and
 * GetTerritory never load anything, so callers check ContainsUnit or ContainsTerritory, or load
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using CustomLogger;
using UnityEngine;
using Object = UnityEngine.Object;

public class PrefabsManager : MonoBehaviour
{
    #region Singleton

    private static PrefabsManager _instance;

    /// <summary>
    /// Lazily finds the first PrefabsManager in the scene and caches it. It returns null while none
    /// exists and searches the scene again on each access until one is found.
    /// </summary>
    public static PrefabsManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PrefabsManager>();
            }
            return _instance;
        }
    }

    #endregion
    /// <summary>
    /// These values tell AssetBundleLoader.AddToPrefabsManager which kind of asset to register.
    /// </summary>
    public enum PrefabsType
    {
        Unit = 0,
        Territory = 1,
    }
    /// <summary>
    /// Each sid keeps the first prefab registered for it, because AddUnit and AddTerritory ignore a
    /// sid that is already present.
    /// </summary>
    private Dictionary<int, GameObject> units = new Dictionary<int, GameObject>();
    private Dictionary<string, GameObject> territories = new Dictionary<string, GameObject>();

    [Header("UI prefabs")]
    public GameObject buyedItem;
    public GameObject itemsLoss;
    public GameObject itemSubtrack;

    [Header("Frefabs for units")]
    public GameObject cell;
    public GameObject bonusItem;
    public GameObject bonusItemResource;
    public GameObject feedSample;
    public GameObject foodPlantSample;
    public GameObject materialSampleQueue;
    public GameObject questSample;
    public GameObject notificationSample;
    public GameObject moveMarker;
    public GameObject dialogBox;
    public GameObject replaceArrows;
    public GameObject constructConfirm;
    public GameObject recipeItem;
    public GameObject productionItem;
    public GameObject workerFeedSample;

    /// <summary>
    /// On a miss it logs an error and returns null rather than throwing, so every caller has to
    /// check for null.
    /// </summary>
    public GameObject GetUnit(int sid)
    {
        if (units.ContainsKey(sid))
        {
            return units[sid];
        }
        else
        {
            Debug.LogError("Can't find unit " + sid);
            return null;
        }


    }

    public GameObject GetTerritory(string sid)
    {
        if (territories.ContainsKey(sid))
        {
            return territories[sid];
        }
        else
        {
            Debug.LogError("Can't find territory " + sid);
            return null;
        }
    }

    public delegate void GetUnitDelegate();

    /// <summary>
    /// A null callback returns before anything happens, so no load is started either. A cached unit
    /// runs the callback synchronously in the same frame. Otherwise the callback runs after the
    /// coroutine, even if the load did not add the unit.
    /// </summary>
    public void TryLoadUnit(int unitSid, GetUnitDelegate getUnitCallback)
    {
        if (getUnitCallback == null)
        {
            return;
        }

        if (units.ContainsKey(unitSid))
        {
            getUnitCallback();
        }
        else
        {
            StartCoroutine(LoadUnit(unitSid, getUnitCallback));
        }
    }

    /// <summary>
    /// setPositionCallback receives the sid, grid position and finalCallback unchanged. This method
    /// never invokes finalCallback itself. A null setPositionCallback means no load and no
    /// callback.
    /// </summary>
    public void TryLoadUnit(int unitSid, Vector2 positionInGrid, System.Action<Unit> finalCallback, System.Action<int, Vector2, System.Action<Unit>> setPositionCallback)
    {
        if (setPositionCallback == null)
        {
            return;
        }

        if (units.ContainsKey(unitSid))
        {
            setPositionCallback(unitSid, positionInGrid, finalCallback);
        }
        else
        {
            StartCoroutine(LoadUnit(unitSid, positionInGrid, finalCallback, setPositionCallback));
        }
    }

    /// <summary>
    /// A duplicate sid is ignored and the new GameObject is dropped, so a prefab cannot be replaced
    /// once it has been added.
    /// </summary>
    public void AddUnit(int unitSid, GameObject go)
    {
        if (!units.ContainsKey(unitSid))
        {
            units.Add(unitSid, go);
        }
    }

    public void AddTerritory(string territorySid, GameObject go)
    {
        if (!territories.ContainsKey(territorySid))
        {
            territories.Add(territorySid, go);
        }
    }

    public bool ContainsUnit(int unitSid)
    {
        return units.ContainsKey(unitSid);
    }

    public bool ContainsTerritory(string territorySid)
    {
        return territories.ContainsKey(territorySid);
    }

    private IEnumerator LoadUnit(int unitSid, GetUnitDelegate getUnitCallback)
    {
        yield return StartCoroutine(AssetBundleLoader.instance.AddToPrefabsManager(unitSid, PrefabsType.Unit));

        if (getUnitCallback == null)
        {
            yield break;
        }

        getUnitCallback();
    }

    /// <summary>
    /// Unlike the delegate overload, this one checks the cache again after loading. It logs "Unit
    /// not loaded!" instead of calling back when the sid is still missing.
    /// </summary>
    private IEnumerator LoadUnit(int unitSid, Vector2 positionInGrid, System.Action<Unit> finalCallback, System.Action<int, Vector2, System.Action<Unit>> setPositionCallback)
    {
        yield return StartCoroutine(AssetBundleLoader.instance.AddToPrefabsManager(unitSid, PrefabsType.Unit));

        if (units.ContainsKey(unitSid))
        {
            setPositionCallback(unitSid, positionInGrid, finalCallback);
        }
        else
        {
            DebugLogger.Error(this, "Unit not loaded!", LogColor.red);
        }
    }
}
