using System;
using System.Collections.Generic;

/// <summary>
/// One placed unit of a world save, as units/&lt;territory&gt;/&lt;id&gt; holds it; the field names are
/// the save's keys.
/// </summary>
[Serializable]
public class UnitData
{
    public string sid;
    public int id;
    public int x;
    public int z;
    public int rotation;
    public int level;
    public int upgrade;
    public int crafted;
    public List<string> formulaId;
    public int capacity;

    public UnitData()
    {
        formulaId = new List<string>();
    }

    public UnitData(string sid, int id, int x, int z, int rotation, int level, int upgrade, int crafted, List<string> formulaId, int capacity)
    {
        this.sid = sid;
        this.id = id;
        this.x = x;
        this.z = z;
        this.rotation = rotation;
        this.level = level;
        this.upgrade = upgrade;
        this.crafted = crafted;
        this.formulaId = formulaId;
        this.capacity = capacity;
    }
}
