/*
 * Unit notified through OnMoveToStore when it is moved to storage.
 */
using UnityEngine;

interface IStorableUnit {
    void OnMoveToStore();
}
