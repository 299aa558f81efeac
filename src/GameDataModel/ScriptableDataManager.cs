/*
 * Hands out ScriptableObject data models by type and caches each one after the first request.
 * Models come from AssetBundleLoader's dataFromBundles, looked up by the lower-cased type name.
 * The "pathdatamodel" entry is loaded at construction as a ScriptableDataModel. That class maps
 * type names to asset paths, and its private helpers can rebuild the mapping by scanning asset
 * files on disk. A type with no bundle entry is cached as null, so later requests return null
 * without another lookup.
 */
using GameDataModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Data manager. Пожалуй единственный нормальный способо работы с дата скриптейблами
/// </summary>
public class ScriptableDataManager
{
    /// <summary>
    /// ссылка на основной скриптейбл обжек с путями
    /// </summary>
    private GameDataModel.ScriptableDataModel dataModel;

    /// <summary>
    /// Словарь, поключ - тип наследника scriptableObject, значение - созданный для этого типа объект
    /// </summary>
    private Dictionary<Type, object> loadedModels;

    private readonly string mainPath = "GameData/PathDataModel";

    /// <summary>
    /// The path model is fetched here, so AssetBundleLoader.instance must already hold the
    /// "pathdatamodel" entry when this object is created.
    /// </summary>
    public ScriptableDataManager()
    {
        loadedModels = new Dictionary<Type, object>();
        LoadDataModel();
    }
    private void LoadDataModel()
    {
        Debug.Log("LOAD DATA MODELS\n");
        // The as cast leaves dataModel null when the entry is some other type.
        dataModel = AssetBundleLoader.instance.dataFromBundles["pathdatamodel"] as GameDataModel.ScriptableDataModel;
    }
    /// <summary>
    /// Получть дата объект по типу. Если она ранее не создавался, создает и возвращает
    /// </summary>
    /// <typeparam name="T">Тип данных</typeparam>
    public T GetData<T>() where T : ScriptableObject
    {
        // For a type named FooModel, the first call looks up the key "foomodel" and caches the
        // result; later calls are served from the cache.
        Type neededModel = typeof(T);
        if (!IsContains(neededModel))
        {
            LoadDataModel(neededModel);
        }
        // The as cast returns null when nothing was found for the type or when the cached object
        // is not a T.
        return loadedModels[neededModel] as T;
    }
    private bool IsContains(Type type)
    {
        if (loadedModels.ContainsKey(type))
            return true;
        return false;
    }
    private void LoadDataModel(Type neededType)
    {
        object newModel = null;
        bool IsBackupDataActive = false;

        if (IsBackupDataActive && AssetBundleLoader.SKIP_USING_BUNDLES)
        {
            string source = GetModelPath(neededType);
        }
        else if (AssetBundleLoader.instance.dataFromBundles.ContainsKey(neededType.Name.ToLower()))
        {
            newModel = AssetBundleLoader.instance.dataFromBundles[neededType.Name.ToLower()];
        }

        // A miss is logged but still cached as null, which is why GetData never retries that type.
        if (newModel == null)
            Debug.LogError("No data: " + neededType.Name + "\n!!!");
        // This line runs only for uncached types, because GetData checks IsContains first, so Add
        // never meets a duplicate key.
        loadedModels.Add(neededType, newModel);
    }

    private string GetModelPath(Type type)
    {
        return dataModel.GetPath(type);
    }
}

namespace GameDataModel
{
    /// <summary>
    /// Скриптейбл обжект, которые хранит пути к скриптейбл данным.
    /// 
    /// Выполняет функцию цельного json файла, в котором содержатся пути к данным
    ///
    /// </summary>
    public class ScriptableDataModel : ScriptableObject, IUpdatebleScriptableObject
    {
        /// <summary>
        /// Pairs of type name and asset path that GetPath searches.
        /// </summary>
        [SerializeField]
        private ScriptablePathData[] pathData;
        /// <summary>
        /// Папка, в которой хранятся наследники скриптейбл объекта, измеять при репакинге
        /// </summary>
        [SerializeField] string _mainScriptableObjectsPath = "Assets/GameData";

        /// <summary>
        /// Types that GetPathes leaves out when it builds the path list, including this class
        /// itself.
        /// </summary>
        List<Type> uselessTypes = new List<Type>()
                    {   typeof(ScriptableDataModel),
                        typeof(SceneConfigScriptableObject),
                        typeof(LocalesData),
                        typeof(IslandCellDataModel)
                    };

        /// <summary>
        /// Получить путь к скриптейбл объекту по типу
        /// </summary>
        public string GetPath(Type type)
        {
            // Matches on Type.ToString, the full name including the namespace, such as
            // "GameDataModel.AnimalData". Returns null when no pair matches.
            ScriptablePathData valueByKey = pathData.FirstOrDefault(t => t.type == type.ToString());
            return valueByKey != null ? valueByKey.path : null;
        }

        [ContextMenu("Load data")]
        public void UpdateObject()
        {

        }

        /// <summary>
        /// Walks every .asset file under _mainScriptableObjectsPath and resolves each through the
        /// bundle table by its Resources-relative name. It records one path per type, skipping the
        /// excluded types and logging repeats.
        /// </summary>
        private List<ScriptablePathData> GetPathes()
        {
            List<ScriptablePathData> newPathes = new List<ScriptablePathData>();

            DirectoryInfo dir = new DirectoryInfo(_mainScriptableObjectsPath);
            FileInfo[] info = dir.GetFiles("*.asset", SearchOption.AllDirectories);
            foreach (FileInfo f in info)
            {
                string incorrectPath = GetFilePathForResourcesLoad(f.FullName);
                // The bundle key is the Resources-relative path without its extension, so
                // ...\Assets\Resources\Data\Foo.asset gives "Data/Foo". A path without that folder
                // yields an empty string.
                ScriptableObject loadedModel = AssetBundleLoader.instance.dataFromBundles[OldGetFilePathForResourcesLoad(incorrectPath)];
                Type objectType = loadedModel.GetType();

                if (uselessTypes.Contains(objectType))
                    continue;

                // Only the first asset of each type is kept; later assets of the same type are
                // only logged.
                if (newPathes.Any(p => p.type == objectType.ToString()))
                {
                    Debug.Log(objectType.ToString() + " is already exists in SCRIPTABLEABLE PATHES. Check logic");
                }
                else
                    newPathes.Add(new ScriptablePathData() { type = objectType.ToString(), path = incorrectPath });
            }

            return newPathes;
        }

        /// <summary>
        /// Cuts the path from its first "Assets\" onward and turns backslashes into slashes, so
        /// C:\proj\Assets\GameData\A.asset becomes Assets/GameData/A.asset. The search needs
        /// backslash separators; with no match, it returns an empty string.
        /// </summary>
        private static string GetFilePathForResourcesLoad(string incorrectPath)
        {
            string resultPath = string.Empty;
            string assetsKeyWord = "Assets\\";
            var indexOfCorrectPath = incorrectPath.IndexOf(assetsKeyWord);
            if (indexOfCorrectPath != -1)
            {
                resultPath = incorrectPath.Substring(indexOfCorrectPath);
            }
            return resultPath.Replace("\\", "/");
        }
        /// <summary>
        /// Keeps only the part after "Assets\Resources\", converts the slashes, and removes every
        /// ".asset" occurrence, not just the final one.
        /// </summary>
        private static string OldGetFilePathForResourcesLoad(string incorrectPath)
        {
            string resultPath = string.Empty;
            string resourcesFolderName = "Assets\\Resources\\";
            var indexOfCorrectPath = incorrectPath.IndexOf(resourcesFolderName);
            if (indexOfCorrectPath != -1)
            {
                resultPath = incorrectPath.Substring(indexOfCorrectPath + resourcesFolderName.Length);
            }
            string convertedPath = resultPath.Replace("\\", "/");
            return convertedPath.Replace(".asset", string.Empty);
        }
    }
}

/// <summary>
/// Serializable pair of a type's full name and its asset path, as stored in
/// ScriptableDataModel.pathData.
/// </summary>
[Serializable]
public class ScriptablePathData
{
    public string type;
    public string path;
}
