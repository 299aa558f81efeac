/*
 * Returns the scene configuration asset for the current world and caches it. The property reuses
 * the cached asset while its SceneID still equals WorldManager's current world name. Otherwise it
 * reloads every asset under Resources "ScriptableObjects/" and takes the first whose SceneID
 * matches.
 */
using System.Linq;
using UnityEngine;

public static class SceneConfigManager
{
    private const string DEFAULT_CONFIG_NAME = "DefaultSceneConfig";
    private static SceneConfigScriptableObject _currentSceneConfig;

    public static SceneConfigScriptableObject CurrentSceneConfig
    {
        get
        {
            var result = _currentSceneConfig != null && _currentSceneConfig.SceneID.Equals(WorldManager.instance.currentWorldName)
                            ? _currentSceneConfig
                            : GetCurrentSceneConfig();

            _currentSceneConfig = result;
            return result;
        }
    }

    public static SceneConfigScriptableObject GetCurrentSceneConfig()
    {
        var sceneName = WorldManager.instance.currentWorldName;

        var sceneConfigs = Resources.LoadAll<SceneConfigScriptableObject>("ScriptableObjects/");
        // When no SceneID matches, the asset named DefaultSceneConfig is used; Enumerable.First
        // throws InvalidOperationException if that asset is also absent.
        var get = sceneConfigs.FirstOrDefault(obj => obj.SceneID.Equals(sceneName)) ??
                  sceneConfigs.First(obj => obj.name == DEFAULT_CONFIG_NAME);

        return get;
    }
}
