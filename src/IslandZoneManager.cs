/*
 * Holds the zone list set in the inspector and answers lookups by scanning it: sid to map id, map
 * id to sid, sid to record, and sid to Z offset. A miss returns 0 or a shared empty default
 * record. MoveToZone hands the move to the zone's trigger, and GetRelatedZoner matches the zone's
 * relatedZonerSid against every Zoner in the scene.
 */
using System;
using UnityEngine;

[Serializable]
public class IslandZoneManager
{
    [SerializeField] ZoneStructure[] zoneStructure;
    private ZoneStructure _defaulZone;

    /// <summary>
    /// Created on the first read and then reused, so every failed lookup gets this same instance;
    /// its fields keep their C# defaults (0, null) unless a caller changes them.
    /// </summary>
    public ZoneStructure defaultZone
    {
        get
        {
            if (_defaulZone == null)
            {
                _defaulZone = new ZoneStructure();
            }

            return _defaulZone;
        }
    }

    [Serializable]
    public class ZoneStructure
    {
        public int zoneSid;
        public int mapId;
        public IslandZoneTrigger islandZoneTrigger;
        public int relatedZonerSid;
        public float zoneOffsetZ;
        public TerrainType terrainType;
        public CSHighlighterController ZoneView;
    }

    public int GetCount()
    {
        return zoneStructure.Length;
    }

    public float GetZoneOffsetZ(int zoneID)
    {
        ZoneStructure curZone = GetZoneStructure(zoneID);
        // An unknown id already comes back as defaultZone, so its offset is defaultZone's value, 0
        // unless it was set.
        float value = curZone == null ? defaultZone.zoneOffsetZ : curZone.zoneOffsetZ;

        return value;

    }

    public bool ContainsZoneId(int zoneSid)
    {
        for (int i = 0; i < zoneStructure.Length; i++)
        {
            if (zoneStructure[i].zoneSid == zoneSid)
                return true;
        }

        return false;
    }

    public int GetMapId(int zoneSid)
    {
        for (int i = 0; i < zoneStructure.Length; i++)
        {
            if (zoneStructure[i].zoneSid == zoneSid)
                return zoneStructure[i].mapId;
        }

        return 0;
    }

    /// <summary>
    /// Only supports zones who have map, zone 0 has not!!!
    /// </summary>
    public int GetZoneSid(int mapId)
    {
        for (int i = 0; i < zoneStructure.Length; i++)
        {
            if (zoneStructure[i].mapId == mapId)
                return zoneStructure[i].zoneSid;
        }

        return 0;
    }

    /// <summary>
    /// Returns the first entry whose zoneSid equals zoneId; with no match it returns the shared
    /// defaultZone, not a new object.
    /// </summary>
    public ZoneStructure GetZoneStructure(int zoneId)
    {
        for (int i = 0; i < zoneStructure.Length; i++)
        {
            var zId = zoneStructure[i].zoneSid;
            if (zId == zoneId)
            {
                return zoneStructure[i];
            }
        }
        return defaultZone;
    }

    public void MoveToZone(int zoneId)
    {
        // Ids not in the array are ignored without a log; only a found zone lacking a trigger logs
        // an error.
        if (ContainsZoneId(zoneId))
        {
            
            ZoneStructure curZone = GetZoneStructure(zoneId);
            if (curZone != null)
            {
                IslandZoneTrigger islandZoneTrigger = curZone.islandZoneTrigger;
                if (islandZoneTrigger != null)
                {
                    islandZoneTrigger.MoveToZone();
                }
                else
                {
                    Debug.LogError("Zone DONT contains island trigger " + zoneId);
                }
            }
            else
            {
                Debug.LogError("Zone structure DONT contains zone " + zoneId);
            }
        }
    }

    public int GetNearestZoneSid()
    {
        if (zoneStructure.Length > 0)
            return zoneStructure[0].zoneSid;
        else
            return 0;
    }

    public Zoner GetRelatedZoner(int zoneId)
    {
        Zoner zoner = null;

        // An unknown zoneId yields defaultZone, whose relatedZonerSid is 0 unless set, so it then
        // matches a Zoner with sid 0.
        ZoneStructure concretZone = GetZoneStructure(zoneId);

        Zoner[] zoners = GameObject.FindObjectsOfType<Zoner>();

        // The loop does not stop at a match, so when several Zoners share the sid the last one
        // found wins.
        foreach (var zn in zoners)
        {
            if (zn.sid == concretZone.relatedZonerSid)
            {
                zoner = zn;
            }
        }
        
        // Dictionary.Add throws on a repeated key, so building this map needs every Zoner in the
        // scene to have a distinct sid.
        System.Collections.Generic.Dictionary<int, Zoner> sidsToZones = new System.Collections.Generic.Dictionary<int, Zoner>();
        foreach (var zn in zoners)
        {
            sidsToZones.Add(zn.sid,zn);
        }
        // When the related zoner is the tBarEvent one and the tBareventCauldronOff zoner is not
        // built, that cauldron-off zoner is returned instead; the indexer needs it to be present
        // in the scene.
        if (zoner && zoner.sid == (int) SpecialSid.tBarEvent && !sidsToZones[(int) SpecialSid.tBareventCauldronOff].IsBuilded)
        {
            zoner = sidsToZones[(int) SpecialSid.tBareventCauldronOff];
        }
        return zoner;
    }

    /// <summary>
    /// Zones with no ZoneView are skipped; each other highlighter gets its own zone's sid.
    /// </summary>
    public void InitHighlighters()
    {
        foreach (ZoneStructure concreteZone in zoneStructure)
        {
            CSHighlighterController highlighterController = concreteZone.ZoneView;

            if (highlighterController == null)
                continue;

            int sid = concreteZone.zoneSid;
            highlighterController.InitHighlighter(sid);
        }
    }
}
