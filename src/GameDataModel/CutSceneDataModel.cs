/*
 * Exposes cutscene definitions, keyed by integer ID, that CutScenesDataParser_new reads from the
 * "cutscene" section of the game JSON. GetCutScene indexes the collection directly, so callers
 * should check Contains first.
 */
using System;
using LitJson;
using TutorialScripts.NewCutScene;
using UnityEngine;

namespace GameDataModel
{
    public class CutSceneDataModel_new : BaseModel
    {
        public CutScenesDataCollection_new _cutSceneDatas;

        public CutScenesData_new GetCutScene(int ID)
        {
            return _cutSceneDatas[ID];
        }

        public bool Contains(int ID)
        {
            return _cutSceneDatas.ContainsKey(ID) ? true : false;
        }

        protected override void ParseData(JsonData jsonData)
        {
            // Cleared first, so a failed parse leaves null instead of the previous cutscenes.
            _cutSceneDatas = null;
            var parser = new CutScenesDataParser_new(jsonData["cutscene"]);
            _cutSceneDatas = parser.GetCutScenesData();
        }

        [ContextMenu("Test")]
        public void TestData()
        {
            foreach (var v in GetCutScene(3).parameters)
            {
                Debug.LogWarning("--- " + v);
            }
        }
    }
}

namespace GameDataModel
{
    [Serializable]
    public class CutScenesDataCollection_new : SerializableDictionary<int, CutScenesData_new>
    {

    }
}
