/*
 * Stores and reads values in PlayerPrefs under keys derived from a PrefsTypes member. The kind of
 * value (int or string) comes from PrefsData. Keys are the enum member's name, except for
 * SceneName, whose key is a scene's name. Every setter goes through SetChoosePrefsReturnType: look
 * up the kind, build the key, optionally convert a string to an int, then write. Types with no
 * registered kind are logged and ignored on both set and get.
 */
using System;
using System.Linq;
using CustomLogger;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SaveManagerNamespace {
    public static class PrefsManager
    {
        
        /// <summary>
        /// An empty argument means the active scene's name is used.
        /// </summary>
        private static string WorldUnique(string sceneName = "")
        {
            var world = SceneManager.GetActiveScene().name;
            if (sceneName != string.Empty)
            {
                world = sceneName;
            }
            return $"{world}";
        }

        public static string CheckForUniques(PrefsTypes type, string sceneName = "")
        {
            // The enum member's name is the key unless the type needs a per-scene key.
            string uniqueKey = type.ToString();
            switch (type)
            {
                case PrefsTypes.SceneName:
                    uniqueKey = WorldUnique(sceneName);
                    break;
            }

            return uniqueKey;
        }

        private static void PlayerPrefsSet(PrefsReturnType type, string key, object data)
        {
            switch (type)
            {
                case PrefsReturnType.Int:
                    // The data must be a boxed int, otherwise the cast throws. Kinds other than
                    // Int and String, such as Boolean, write nothing.
                    int outInt = (int) data;
                    PlayerPrefs.SetInt(key, outInt);
                    break;
                case PrefsReturnType.String:
                    string outString = data.ToString();
                    PlayerPrefs.SetString(key, outString);
                    break;
            }
        }

        private static object PlayerPrefsGet(PrefsReturnType type, string key)
        {
            // Kinds other than Int and String give null. Missing keys return PlayerPrefs defaults:
            // 0 or an empty string.
            object data = null;
            switch (type)
            {
                case PrefsReturnType.Int:
                    data = PlayerPrefs.GetInt(key);
                    break;
                case PrefsReturnType.String:
                    data = PlayerPrefs.GetString(key);
                    break;
            }

            return data;
        }

        private static object CheckForConvertTypes(PrefsReturnType retType, object data, bool needCheck = false)
        {
            // Conversion runs only when asked. For the Int kind a string is parsed, so "42"
            // becomes 42. A non-numeric string throws FormatException, and null data throws when
            // GetType is called.
            if (!needCheck) return data;

            switch (retType)
            {
                case PrefsReturnType.Int:
                    var dataType = data.GetType();
                    if (dataType == typeof(String))
                    {
                        data = Int32.Parse(data.ToString());
                    }

                    break;
                case PrefsReturnType.String:
                    break;
                case PrefsReturnType.Boolean:
                    break;
            }

            return data;
        }

        private static void SetChoosePrefsReturnType(PrefsTypes type, object data, bool needCheck = false, string sceneName = "")
        {
            PrefsReturnType retType = PrefsData.GetPrefsReturnType(type);
            if (retType == PrefsReturnType.Null)
            {
                DebugLogger.Log(null, "Need Add To PrefsManager static data:" + type);
                return;
            }

            string key = CheckForUniques(type, sceneName);

            data = CheckForConvertTypes(retType, data, needCheck);

            PlayerPrefsSet(retType, key, data);
        }

        private static object GetChoosePrefsReturnType(PrefsTypes type)
        {
            PrefsReturnType retType = PrefsData.GetPrefsReturnType(type);

            if (retType == PrefsReturnType.Null)
            {
                DebugLogger.Log(null, "Need Add To PrefsManager static data:" + type);
                return null;
            }

            // Reads always use the active scene for SceneName, because no scene name is passed
            // here.
            string key = CheckForUniques(type);

            var needGameObj = PlayerPrefsGet(retType, key);

            return needGameObj;
        }

        /// <summary>
        /// Reads the string stored under the scene name itself, which is the key SceneName writes
        /// use. Scenes not listed in ALL_MY_WORLDS return null without reading prefs.
        /// </summary>
        public static string GetWorld(string sceneName)
        {
            if (!WorldManager.instance.ALL_MY_WORLDS.Contains(sceneName))
            {
                return null;
            }

            return (string) PlayerPrefsGet(PrefsReturnType.String, sceneName);
        }

        public static void SetObj(PrefsTypes type, object data)
        {
            SetChoosePrefsReturnType(type, data);
        }
        /// <summary>
        /// The scene name only affects the SceneName key, which then targets the given scene
        /// instead of the active one. Other types ignore it.
        /// </summary>
        public static void SetObjLoadFromSave(PrefsTypes type, string sceneName, object data)
        {
            SetChoosePrefsReturnType(type, data,false, sceneName);
        }

        /// <summary>
        /// Converts a string to an int before writing when the type's kind is Int.
        /// </summary>
        public static void SetObjWithCheckDataType(PrefsTypes type, object data)
        {
            SetChoosePrefsReturnType(type, data,true);
        }

        public static object GetObj(PrefsTypes type)
        {
            return GetChoosePrefsReturnType(type);
        }
        
        
        
    }
}
