using UnityEngine;
using ENCHANTX_CONTROLLERS;
using BgAdditions;
using DebugLogger;

namespace CalendarX
{
    /// <summary>
    /// Empty component with no behaviour.
    /// </summary>
    public class CalendarXTest : MonoBehaviour
    {

    }
}
