/*
 * Spawned object: joins and leaves a spawner, reports its sid, initializes.
 */
using UnityEngine;

public interface ISpawnable
{
    void AddToSpawner();
    void Remove();
    int GetSid();
    void SpawnInit();
}
