/*
 * Older cutscene helper. On enable it caches the main camera, and after the end of the frame it
 * enters the teach phase and swaps the camera's normal raycast for the tutorial one. Its other
 * public methods are tools for cutscene scripts: hiding clouds and interface, finding units,
 * attaching tutorial objects, arrows and shine particles, moving the camera, queuing the tutorial
 * window and reporting tutorial quest progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// СТАРЫЙ 
/// API катсцен 
/// </summary>
public class CutScene : MonoBehaviour
{
    public int currentSceneId;
    public Camera mainCamera;

    /// <summary>
    /// Matches the first case of the chain in SendTutorialQuestStatistics.
    /// </summary>
    public static int FIRST_TUTORIAL_QUEST_ID = 3;
    public static Vector3 camStartPosition = new Vector3(16.1f, 8.3f, -5f);

    public event System.Action OnSceneEnd;

    private void OnEnable()
    {
        mainCamera = Camera.main;

        StartCoroutine(InitCutscene());
    }

    private System.Collections.IEnumerator InitCutscene()
    {
        yield return new WaitForEndOfFrame();

        WorldManager.instance.teachPhase = TeachPhase.TEACH;

        TutorialRaycastOn(true);
    }

    /// <summary>
    /// Calls should alternate. Each true adds another TutorialRaycastThrow component, while false
    /// destroys only the one that GetComponent returns.
    /// </summary>
    public void TutorialRaycastOn(bool on)
    {
        if (on)
        {
            mainCamera.GetComponent<RaycastThrow>().enabled = false;
            mainCamera.gameObject.AddComponent<TutorialRaycastThrow>();
        }
        else
        {
            mainCamera.GetComponent<RaycastThrow>().enabled = true;
            Destroy(mainCamera.GetComponent<TutorialRaycastThrow>());
        }
    }

    public void NotShowClouds(bool notShow)
    {
        // The inner GetComponentsInChildren passes true, so renderers on inactive children are
        // switched as well.
        Cloud[] clouds = FindObjectsOfType(typeof(Cloud)) as Cloud[];
        for (int i = 0; i < clouds.Length; i++)
        {
            clouds[i].BlockCloud(notShow);
            foreach (SpriteRenderer sp in clouds[i].GetComponentsInChildren<SpriteRenderer>(true))
                sp.enabled = !notShow;
        }
    }

    public void ShowInterface(bool show)
    {
        if (show)
            InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
        else
            InterfaceManager.instance.SwitchInterface(InterfaceState.None);
    }

    public Unit FindUnitByReplaceId(int replaceId)
    {
        Unit tmp = UnitPool.Instance.GetUnitByReplaceID(replaceId);

        return tmp;
    }

    /// <summary>
    /// Создает gameobject и парентит в выбранное место
    /// </summary>
    public GameObject CreateTutorialObject(GameObject objectToCreat, GameObject objectToParenting)
    {
        // The copy is snapped to the parent's origin and tilted -20 degrees on X, so it lines up
        // with the tilted sprites.
        GameObject tempObj = Instantiate(objectToCreat);
        tempObj.transform.parent = objectToParenting.transform;
        tempObj.transform.localPosition = new Vector3(0f, 0f, 0f);
        tempObj.transform.localRotation = Quaternion.Euler(-20f, 0f, 0f);

        return tempObj;
    }

    /// <summary>
    /// Метод пометки объекта markObject стрелкой
    /// </summary>
    /// <param name="markObject">object parent</param>
    public void MarkWithArrow(GameObject markObject)
    {
        float addedOffset;
        var spriteRendererComponent = markObject.GetComponentInChildren<SpriteRenderer>();

        // The offset lifts the arrow 0.5 above the top of the first child sprite's bounds, for
        // example 1.2 becomes 1.7. With no sprite the arrow starts at the object's origin.
        if (spriteRendererComponent != null)
            addedOffset = spriteRendererComponent.sprite.bounds.max.y + 0.5f;
        else
            addedOffset = 0f;

        //create new object
        GameObject arrowObject = new GameObject();
        arrowObject.name = "Arrow";
        SpriteRenderer arrowSpriteRenderer = arrowObject.AddComponent<SpriteRenderer>();
        arrowSpriteRenderer.material = MaterialManager.instance.fallingSpriteMaterial;
        // The Cloud sorting layer with the largest short sortingOrder keeps the arrow drawn over
        // other sprites in that layer.
        arrowSpriteRenderer.sortingLayerName = "Cloud";
        arrowSpriteRenderer.sortingOrder = short.MaxValue;
        arrowSpriteRenderer.sprite = TutorialResources.instance.arrowSprite;
        // Half the arrow's texture height, converted at 100 pixels per unit; a 64-pixel sprite
        // adds 0.32.
        float newOffset = arrowSpriteRenderer.sprite.textureRect.height / 2 * .01f;
        //end

        //parenting
        arrowObject.transform.parent = markObject.transform;
        // The world rotation is set after parenting, so it holds whatever the parent's rotation
        // is.
        arrowObject.transform.eulerAngles = new Vector3(-20f, 0f, 90f);
        arrowObject.transform.localPosition = new Vector3(0f, addedOffset + newOffset, 0f); // Some small offset
        //end

        PunchPosition(arrowObject);

        // The arrow removes itself after 150 seconds, even if the scene is still running.
        Destroy(arrowObject, 150f);
    }

    /// <summary>
    /// Анимация перемигивания опциональна
    /// </summary>
    /// <param name="punchObject">Объект, который анимируется</param>
    private void PunchPosition(GameObject punchObject)
    {
        // Loops a punch of 1 along X every 2.5 seconds until the arrow is destroyed.
        var properties = new Hashtable() { { "x", 1 }, { "looptype", iTween.LoopType.loop }, { "time", 2.5f  } };

        iTween.PunchPosition(punchObject, properties);
    }

    public void OpenTutorialWindow(int sceneId)
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("questId", sceneId);
        // The window receives the scene id under the key questId, and the interface is hidden
        // while it is queued.
        WindowManager.instance.AddWindowToQueue (WindowUtility.tutorialWindow, WindowPriority.Normal, parameters);
        InterfaceManager.instance.SwitchInterface (InterfaceState.None);
    }

    /// <summary>
    /// Show shine particles
    /// </summary>
    /// <param name="shineObject">Shine parent object</param>
    /// <param name="particlesToShow">Particles object</param>
    /// <param name="partSize">Particles size</param>
    /// <param name="offsetY">Y offset</param>
    public void MakeShine(GameObject shineObject, GameObject particlesToShow, float partSize = 1.5f, float offsetY = 0f)
    {
        if (particlesToShow == null)
        {
            return;
        }

        //Create particles
        GameObject particles = Instantiate(particlesToShow);
        particles.transform.localEulerAngles = new Vector3();
        particles.transform.parent = shineObject.transform;
        particles.transform.localPosition = new Vector3(0f, offsetY, 0f);
        ParticleSystem[] partSystems = particles.GetComponentsInChildren<ParticleSystem>();
        //Set layer
        string sortingLayerName = shineObject.GetComponent<SpriteRenderer>().sortingLayerName;
        int sortingOrder = shineObject.GetComponent<SpriteRenderer>().sortingOrder;

        foreach (ParticleSystem sys in partSystems)
        {
            sys.startSize = partSize;
            sys.startColor = Colors.HexToColor("FFDC5037");
            Renderer rend = sys.GetComponent<Renderer>();
            // Renderers tagged Cloud keep their own layer but still get the order below the shine
            // object.
            if (rend.gameObject.tag != "Cloud")
                rend.sortingLayerName = sortingLayerName;
            rend.sortingOrder = sortingOrder - 1;
        }
    }

    public void MoveToUnit(Vector3 position, float time = 1.2f)
    {
        // The camera goes to x, y minus 2 at a fixed z of -6. For example, a unit at (5, 4) puts
        // the camera at (5, 2, -6).
        iTween.MoveTo(mainCamera.gameObject, iTween.Hash("x", position.x, "y", position.y - 2f, "z", -6f, "time", time, "easetype", iTween.EaseType.easeOutSine));
    }

    public void SendTutorialQuestStatistics(int questId)
    {
        // Ids outside the switch report 0 as the next quest.
        int nextQuestId = 0;

        // Each id maps to the next tutorial quest, except that 5 goes to 7 and 16 gives -1, the
        // end of the chain.
        switch (questId)
        {
            case 3:
                nextQuestId = 4;
                break;
            case 4:
                nextQuestId = 5;
                break;
            case 5:
                nextQuestId = 7;
                break;
            case 7:
                nextQuestId = 8;
                break;
            case 8:
                nextQuestId = 9;
                break;
            case 9:
                nextQuestId = 10;
                break;
            case 10:
                nextQuestId = 11;
                break;
            case 11:
                nextQuestId = 12;
                break;
            case 12:
                nextQuestId = 13;
                break;
            case 13:
                nextQuestId = 14;
                break;
            case 14:
                nextQuestId = 15;
                break;
            case 15:
                nextQuestId = 16;
                break;
            case 16:
                nextQuestId = -1;
                break;
        }

        QuestManager.instance.TutorialQuestComplete(questId, nextQuestId);
    }
}
