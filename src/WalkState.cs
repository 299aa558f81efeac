/*
 * Walking status, including PathNotFound when no route was found.
 */
using UnityEngine;

public enum WalkState
{
    Default,
    Walk,
    Stay,
    PathNotFound
}
