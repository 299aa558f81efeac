/*
 * Creates a fixed pool of lanterns from randomly chosen prefabs and gives them random points to
 * move to inside two rectangular zones, one on the left and one on the right. Each zone is
 * described by its top-left and bottom-right corners, and every point uses lanternZPos for z.
 * Moves cross to the other zone and always head below the current height, so callers get a zig-zag
 * downward path.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanternSpawner : MonoBehaviour
{
    private static LanternSpawner _instance;
    public static LanternSpawner instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<LanternSpawner>();
            }
            return _instance;
        }
    }

    public Island parentIsland;
    /// <summary>
    /// Start picks one at random for each pooled lantern; the list must not be empty.
    /// </summary>
    public List<GameObject> prefabs;

    public int lanternSpeed;
    
    public int lanternDelay;
    
    public int poolSize = 3;
    
    public float lanternZPos = -2;
    
    /// <summary>
    /// How far below its current height a lantern's next target must be at least.
    /// </summary>
    public float yShifting = 5;

    public Vector3 leftZoneTopLeftPoint;
    
    public Vector3 leftZoneBottomRightPoint;
    
    public Vector3 rightZoneTopLeftPoint;
    
    public Vector3 rightZoneBottomRightPoint;


    private List<Lantern> lanternPool;

    private void Start()
    {
        lanternPool = new List<Lantern>();

        // Each prefab must contain a Lantern in its children, since its replace field is set
        // without a null check.
        for (int i = 0; i < poolSize; i++)
        {
            int rnd = Random.Range(0, prefabs.Count);

            GameObject go = Instantiate(prefabs[rnd], Vector3.zero, Quaternion.identity);
            // The local position is set right after creation, so z is lanternZPos and x and y
            // start at 0.
            go.transform.localPosition = new Vector3(0, 0, lanternZPos);
            Lantern lant = go.GetComponentInChildren<Lantern>();
            lant.replace.unitIsland = parentIsland;
            lanternPool.Add(lant);
        }

        CheckIsland();
    }


    /// <summary>
    /// Only logs a warning; lanterns still receive the null island.
    /// </summary>
    private void CheckIsland()
    {
        if (parentIsland == null)
        {
            CustomLogger.DebugLogger.Warning(this, "LanterSpawner: parent island is null");
        }
    }


    /// <summary>
    /// The integer overload of Random.Range excludes its upper bound, so rnd is 0 or 1 and each
    /// zone is picked about half the time.
    /// </summary>
    public Vector3 GetPositionToSpawn()
    {
        Vector3 temp;
        temp = new Vector3();
        int rnd = Random.Range(0, 2);
        
        if (rnd == 1)
        {
            float x = Random.Range(rightZoneTopLeftPoint.x, rightZoneBottomRightPoint.x);
            // y is drawn between the bottom edge and the top edge, so the bottom-right corner
            // supplies the lower bound.
            float y = Random.Range(rightZoneBottomRightPoint.y, rightZoneTopLeftPoint.y);
            temp = new Vector3(x, y, lanternZPos);
        }
        else
        {
            float x = Random.Range(leftZoneTopLeftPoint.x, leftZoneBottomRightPoint.x);
            float y = Random.Range(leftZoneBottomRightPoint.y, leftZoneTopLeftPoint.y);
            temp = new Vector3(x, y, lanternZPos);
        }

        return temp;
    }

    /// <summary>
    /// A lantern left of the left zone's right edge moves to the right zone and any other lantern
    /// moves to the left zone. Its new y falls between that zone's bottom edge and yShifting below
    /// its current height; at y 10, yShifting 5 and a bottom edge of -20, the new y is between -20
    /// and 5.
    /// </summary>
    public Vector3 GetPostionToMove(Vector3 currentPosition)
    {
        Vector3 temp;
        temp = new Vector3();

        if (currentPosition.x < leftZoneBottomRightPoint.x)
        {
            float x = Random.Range(rightZoneTopLeftPoint.x, rightZoneBottomRightPoint.x);
            float y = Random.Range(rightZoneBottomRightPoint.y, currentPosition.y - yShifting);
            temp = new Vector3(x, y, lanternZPos);
        }
        else
        {
            float x = Random.Range(leftZoneTopLeftPoint.x, leftZoneBottomRightPoint.x);
            float y = Random.Range(leftZoneBottomRightPoint.y, currentPosition.y - yShifting);
            temp = new Vector3(x, y, lanternZPos);
        }

        return temp;
    }
}
