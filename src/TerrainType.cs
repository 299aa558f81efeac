/// <summary>
/// None and Ground share 0, so an unset value equals Ground.
/// </summary>
public enum TerrainType
{
    None=0,
    Ground=0,
    Water=1,
} 
