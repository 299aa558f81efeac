/*
 * Plain data carried between the editor and JSON: grid size, flattened cell ids, and the model's
 * name and transform.
 */
using UnityEngine;

public class MapSave
{
    public string modelName { get; set; }
    public Vector3 objPosition { get; set; }
    public Vector3 objScale { get; set; }
    public Vector3 objRotation { get; set; }
    public int mapWidth { get; set; }
    public int mapHeight { get; set; }
    public int[] mapArray { get; set; }
}
