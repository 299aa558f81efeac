/*
 * Empty MonoBehaviour; it declares no fields or methods.
 */
using UnityEngine;

namespace CalendarX
{
    public class CalendarXTest : MonoBehaviour
    {

    }
}
