/*
 * Unity component holding a wall flag, false until set, and one GameObject reference, each exposed
 * through a plain read-write property.
 */
using UnityEngine;

public class Grid : MonoBehaviour
{
    private bool isWall = false;
    private GameObject obj;

    public bool IsWall
    {
        get
        {
            return isWall;
        }

        set
        {
            isWall = value;
        }
    }

    public GameObject Obj
    {
        get
        {
            return obj;
        }

        set
        {
            obj = value;
        }
    }
}
