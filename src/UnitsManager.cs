/*
 * Keeps a registry of live units, keyed first by sid and then by each unit's Replace id, and
 * answers lookups over it. Units enter through AddUnit and leave through RemoveUnit, which raise
 * OnAddUnit and OnRemoveUnit, while the Find and Get methods only read the registry. It also
 * relays two signals: InvokedOnAllUnitsLoad subscribers run once units have loaded, and
 * AllBuildingsStartProduct fires when the counted buildings have all started production.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UnitsManager : MonoBehaviour 
{
    public delegate void invokedAfterLoad();
    public event invokedAfterLoad InvokedOnAllUnitsLoad;

    private static class ErrorText
    {
        public const string OBJECT_IS_NULL = "Added unit is empty";
        public const string UNIT_IS_NULL = "No Unit component";
        public const string REPLACE_IS_NULL = "No Replace component";
        public const string NOT_CONTAINS_SID = "No unit with such SID";
    }

    private static UnitsManager _instance;

    public static UnitsManager instance {
        get {
            if(_instance==null){
                _instance = FindObjectOfType<UnitsManager>();
            }
            return _instance;
        }
    }

    public event Action<int> OnAddUnit;
    public event Action<int> OnRemoveUnit;

    public bool isAllUnitsLoaded = false;
    int uId = 0;
    /// <summary>
    /// Only ever increases: assigning 5 while it holds 7 keeps 7, so it tracks the highest id
    /// assigned.
    /// </summary>
    public int id { 
            get {
                return uId;
            }
            set {
                if(value > uId)
                    uId = value;
            } 
        }


    /// <summary>
    /// Two-level map from sid to (id to unit). A sid's inner map stays in place, possibly empty,
    /// after its last unit is removed.
    /// </summary>
    private readonly Dictionary<int, Dictionary<int, Unit>> sidsAndUnits = new Dictionary<int, Dictionary<int, Unit>>();

    public void AddUnit(GameObject addedUnit) {
        if(addedUnit != null) {
            AddUnit(GetUnitComponent(addedUnit));
        } else {
            Debug.LogError(ErrorText.UNIT_IS_NULL);
        }
    }

    /// <summary>
    /// Needs unit.replace to supply the id. OnAddUnit is raised even when the id was already
    /// registered and PushUnit ignored the unit.
    /// </summary>
    public void AddUnit(Unit unit) {
        if(unit != null) {
            if(unit.replace != null) {
                PushUnit(unit, unit.replace);
                if(OnAddUnit!=null)
                    OnAddUnit.Invoke(unit.sid);
            } else {
                Debug.LogError(ErrorText.REPLACE_IS_NULL);
            }
        } else {
            Debug.LogError(ErrorText.UNIT_IS_NULL);
        }
    }

    public void RemoveUnit(GameObject addedUnit) {
        if(addedUnit != null) {

            Unit addingUnit = GetUnitComponent(addedUnit);
            RemoveUnit(addingUnit);
            if (OnRemoveUnit != null)
                OnRemoveUnit.Invoke(addingUnit.sid);
        } else {
            Debug.LogError(ErrorText.UNIT_IS_NULL);
        }
    }

    /// <summary>
    /// Reads Replace with GetComponent on the unit's own object, not the replace field that AddUnit
    /// uses.
    /// </summary>
    public void RemoveUnit(Unit unit) {
        if(unit != null) {
            Replace unitReplace = unit.GetComponent<Replace>();
            if(unitReplace != null) {
                PopUnit(unit, unitReplace);
            } else {
                Debug.LogError(ErrorText.REPLACE_IS_NULL);
            }
        } else {
            Debug.LogError(ErrorText.UNIT_IS_NULL);
        }
    }

    //Если указано случайное значение, ищет случайный объект заданного сида.
    public Unit FindBySid(int sid, bool randomUnit = false, bool onlyUnlocked = false) {
        // With onlyUnlocked, the candidates are units whose Replace is not blocked, and having
        // none returns null; otherwise all units of the sid are candidates. With randomUnit, an
        // index from 0 to count - 1 is drawn and the enumerator advanced that far, so index 2
        // returns the third entry. Without randomUnit, the first entry in enumeration order is
        // returned.
        int randomUnitIndex = 0;

        if(sidsAndUnits.ContainsKey(sid) && sidsAndUnits.Count > 0) 
        {
            Dictionary<int, Unit> dict = new Dictionary<int, Unit>();

            if(onlyUnlocked) {
                foreach(var item in sidsAndUnits[sid]) {

                    Replace replaceComponent = item.Value.GetComponent<Replace>();
                    if(replaceComponent != null && !replaceComponent.isBlocked) {
                        dict.Add(item.Key, item.Value);
                    }
                }
                if(dict.Count <= 0) {
                    return null;
                }
            }

            if(dict.Count == 0) {
                if (sidsAndUnits[sid].Count > 0)
                    dict = sidsAndUnits[sid];
                else
                    return null;
            } 

            if(randomUnit) 
                randomUnitIndex = UnityEngine.Random.Range(0, dict.Count);
            IEnumerator enumeator = dict.GetEnumerator();
            enumeator.MoveNext();
            for(int i = 0; i < randomUnitIndex; i++) {
                enumeator.MoveNext();
            }
            return ((KeyValuePair<int, Unit>)enumeator.Current).Value;
        }
            return null;
    }

    public Unit FindById(int sid, int id) {
        if(sidsAndUnits.ContainsKey(sid) && sidsAndUnits[sid].ContainsKey(id)) {
            return sidsAndUnits[sid][id];
        }
        return null; // "There are no such SID with this UID";
    }

    public Unit FindById(int id) {
        // Scans the sids in dictionary order and takes the first one whose inner map holds id.
        int sid = sidsAndUnits.FirstOrDefault(sidAndUnits => sidAndUnits.Value.ContainsKey(id)).Key;
        return sidsAndUnits.ContainsKey(sid) ? sidsAndUnits[sid][id] : null;
    }
    
    public Unit FindOnIsland(int sid, Island island) {
        if(island != null) {
            string islandName = island.islandName;
            return FindOnIsland(sid, islandName);
        } else {
          return null; // "Script tries to attach unit to nonexisting island"
        }
    }

    /// <summary>
    /// Returns the first unit of the sid whose Replace points at an island with that name, or null
    /// if none does.
    /// </summary>
    public Unit FindOnIsland(int sid, string islandName) {
        if(string.IsNullOrEmpty(islandName)) {
          return null; 
        }
        if(sidsAndUnits.ContainsKey(sid)) {
            Unit unit = null;
            foreach (var item in sidsAndUnits[sid])
            {
                var replace = item.Value.GetComponent<Replace>();
                if (replace != null && replace.unitIsland.islandName == islandName)
                {
                    unit = item.Value;
                    break;
                }
            }
            return unit;
        }
        return null; // Возвращается null. левый сид или юнита с этим сидом нет на данном острове.
    }

    public List<Unit> FindAllBySid(int sid) {
        if(sidsAndUnits.ContainsKey(sid)) {
            // Returns a new list that callers may change. An unknown sid gives null here, whereas
            // GetCount gives 0.
            return sidsAndUnits[sid].Values.Select(u => u).ToList<Unit>();
        }
        return null;
    }

    public int GetCount(int sid) 
    {
        return sidsAndUnits.ContainsKey(sid) ? 
            sidsAndUnits[sid].Count :
            0;
    }

    public List<Unit> GetUnitsByType(Type type)
    {
        List<Unit> units = sidsAndUnits.SelectMany(keyValue => keyValue.Value, (keyValue, unit) => unit.Value).ToList<Unit>();
        // Compares exact runtime types, so units of subclasses of type are not included.
        return units.Where(unit => unit.GetType() == type).ToList<Unit>();
    }

    public List<Unit> GetAllUnits()
    {
        return sidsAndUnits.SelectMany(keyValue => keyValue.Value, (keyValue, unit) => unit.Value).ToList<Unit>();
    }

    /// <summary>
    /// A second unit whose id is already present under the same sid is not stored, and the first
    /// one stays.
    /// </summary>
    private void PushUnit(Unit unit, Replace unitReplace) {
        int sid = unit.sid;
        int id = unitReplace.id;

        if(sidsAndUnits.ContainsKey(sid)) {
            Dictionary<int, Unit> idAndUnits = sidsAndUnits[sid];
            if (!idAndUnits.ContainsKey(id))
                idAndUnits.Add(id, unit);
        } else {
            Dictionary<int, Unit> idAndUnits = new Dictionary<int, Unit>(1);
            idAndUnits.Add(id, unit);
            sidsAndUnits.Add(sid, idAndUnits);
        }
    }

    private void PopUnit(Unit unit, Replace unitReplace) {
        int sid = unit.sid;
        int id = unitReplace.id;
        
        if(sidsAndUnits.ContainsKey(sid)) {
            if(sidsAndUnits[sid].ContainsKey(id)) {
                sidsAndUnits[sid].Remove(id);
            } else {
                Debug.LogError(ErrorText.OBJECT_IS_NULL);
            }
        } else {
            Debug.LogError(ErrorText.NOT_CONTAINS_SID);
        }
    }


	/// <summary>
	/// Runs AllUnitsLoad through InvokeProxy after a 0.1 s delay rather than immediately.
	/// </summary>
	public void InvokedAllUnitsLoad() {
        InvokeProxy.Invoke(this, AllUnitsLoad, 0.1f);
    }

    /// <summary>
    /// Each subscriber is invoked on its own so one that throws does not stop the rest, and its
    /// exception goes to NetworkManager.LogErrorToServer. isAllUnitsLoaded is set only after every
    /// subscriber has run.
    /// </summary>
    void AllUnitsLoad() {
        if(InvokedOnAllUnitsLoad != null) {
            var delegates = InvokedOnAllUnitsLoad.GetInvocationList();
            foreach(Delegate del in delegates) {
                try {
                    del.DynamicInvoke();
                } catch(Exception e) {
                    NetworkManager.LogErrorToServer(e, "UnitsManager.InvokedOnAllUnitsLoad");
                }
            }
        }
        isAllUnitsLoaded = true;
    }

    private Unit GetUnitComponent(GameObject unit) {
        return unit.GetComponent<Unit>();
    }

    
    /// <summary>
    /// Removes every subscriber of InvokedOnAllUnitsLoad when the component is disabled and logs
    /// how many were removed.
    /// </summary>
    private void ResetListeners() {

        int removedCounter = 0;

        if(InvokedOnAllUnitsLoad != null) {
            
            var delegates = InvokedOnAllUnitsLoad.GetInvocationList();
            if(delegates != null) {
                foreach(Delegate del in delegates) {
                InvokedOnAllUnitsLoad -= del as invokedAfterLoad;
                ++removedCounter;
                }
            }        

        }  
        Debug.Log("UnitsManager. Unsubscribe " + removedCounter);
    }

	void OnDisable() {
		ResetListeners ();
    }


    public static event System.Action AllBuildingsStartProduct;
    static void OnAllBuildingsStartProduct() {
        if(AllBuildingsStartProduct != null) {
            AllBuildingsStartProduct();
        }
    }

    int buildingCount = 0;
    int curBuildingStartProduct = 0;

    public void AddBuilding()
    {
        buildingCount ++;
    }

    /// <summary>
    /// Fires only when the counter equals buildingCount exactly. After three AddBuilding calls, the
    /// third start raises the event, and a fourth start does not unless buildingCount has grown to
    /// 4.
    /// </summary>
    public void BuildingStartProduct() {
        curBuildingStartProduct ++;

        if (curBuildingStartProduct == buildingCount) {
            OnAllBuildingsStartProduct();
            Debug.LogError("AllBuildingsStartProduct");
        }
    }
}
