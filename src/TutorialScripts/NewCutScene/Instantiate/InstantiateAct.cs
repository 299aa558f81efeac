/*
 * Adds an object to the island for a cutscene step, by one of two routes chosen by whether
 * parameters.Name is empty. A named object comes from TutorialResources or Resources and is placed
 * directly under the Island transform. An unnamed one is built as UnitData from SID, ID, Position
 * and Rotation, then placed through placeUnit, which may first load the unit's asset bundle. Both
 * routes end in onInstantiateComplete, which signals sequence completion.
 */
using System.Collections;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Instantiate
{
    public class InstantiateAct : BaseAct
    {
        Camera mainCamera;

        public CameraControl mainCameraControl;
        public override void Execute(BaseParameters parameters)
        {
            mainCamera = Camera.main;
            base.Execute(parameters);

            if (parameters.Target == null)
            {
                this.Complete();
                return;
            }

            checkParalelComplete();


            mainCameraControl = mainCamera.GetComponent<CameraControl>();

            if (parameters.Name.Length > 0)
            {

                // Name picks the prefab through LoadGOFromResource and also becomes the instance's
                // name.
                GameObject instance = GameObject.Instantiate(LoadGOFromResource(parameters.Name));
                instance.transform.parent = Island.FindObjectOfType<Island>().transform;

                instance.name = parameters.Name;
                instance.transform.localRotation = ((InstantiateParameters)parameters).Rotation;
                // Position is converted by Island.ConvertToUnityDimention before being used as a
                // local position under the island.
                instance.transform.localPosition = (Vector3)Island.ConvertToUnityDimention(((InstantiateParameters)parameters).Position);
                instance.GetComponentInChildren<SpriteRenderer>().sortingOrder = ((InstantiateParameters)parameters).SortingOrder;

                onInstantiateComplete();
            } else
            {
                UnitData ud = new UnitData();

                // This route reads only Rotation.x, truncated to int, and writes Position.y to
                // ud.z. For example, Position (3.7, 5.2, 0) gives x 3 and z 5.
                ud.rotation = (int)((InstantiateParameters)parameters).Rotation.x;
                ud.x = (int)((InstantiateParameters)parameters).Position.x;
                ud.z = (int)((InstantiateParameters)parameters).Position.y;
                // SID is stored as a string, and placeUnit parses it back with int.Parse.
                ud.sid = parameters.SID.ToString();
                ud.id = parameters.ID;

                this.StartCoroutine(placeUnit(ud));
            }
        }



        public IEnumerator placeUnit(UnitData data)
        {
            int pSid = int.Parse(data.sid);

            // A missing prefab is loaded first; the yield waits for the loader coroutine to finish
            // before GetUnit runs.
            if (!PrefabsManager.instance.ContainsUnit(pSid))
            {
                yield return this.StartCoroutine(AssetBundleLoader.instance.AddToPrefabsManager(pSid, PrefabsManager.PrefabsType.Unit));

            }

            // The unit is spawned at the origin with no rotation, and its data is then handed to
            // PlaceOnIsland.
            GameObject unit = GameObject.Instantiate(PrefabsManager.instance.GetUnit(pSid), Vector3.zero, Quaternion.identity);

            Island.FindObjectOfType<Island>().PlaceOnIsland(unit, data);

            onInstantiateComplete();
        }


        GameObject LoadGOFromResource(string name)
        {
            GameObject go;
            // Three names map to objects already held by TutorialResources. Any other name loads
            // from the Resources path "TutorialResources/" plus the name; for example, "Tree"
            // loads TutorialResources/Tree. Resources.Load returns null if no such GameObject
            // exists.
            switch (name)
            {
                case "TutorialHero":
                    go = TutorialResources.instance.tutorialHero;
                    break;
                case "TutorialHero2":
                    go = TutorialResources.instance.tutorialHero2;
                    break;
                case "GreenPiece":
                    go = TutorialResources.instance.placeCircle;
                    break;
                default:
                    var path = "TutorialResources/" + name;
                    go = Resources.Load(path, typeof(GameObject)) as GameObject;
                    break;
            }
            return go;

        }

        private void onInstantiateComplete()
        {

            checkSequenceComplete();
        }

        public override void OnDestroyEvent()
        {
        }
    }
}
