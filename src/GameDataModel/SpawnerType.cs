/*
 * Spawner kinds; standart is the sole value and is 1, not 0.
 */
namespace GameDataModel
{
    public enum SpawnerType
    {
        standart = 1
    }
}
