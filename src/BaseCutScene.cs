/*
 * Abstract base for cutscene components. On enable it sets the world's teach phase and starts a
 * coroutine that waits for end of frame, switches the camera's tutorial raycast, runs the
 * subclass's StartCutScene and then subscribes CutSceneEnd to the static OnSceneEnd. EndScene
 * raises that event, so CutSceneEnd unsubscribes and completes the quest for cutScene's ID before
 * the teach phase, time scale and component are reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Базовый скрипт катсцены
/// </summary>
public abstract class BaseCutScene : MonoBehaviour
{
    public int currentSceneId;
    public Camera mainCamera;
    /// <summary>
    /// Static, so every cutscene instance reads the same data.
    /// </summary>
    protected static GameDataModel.CutScenesData_new cutScene;

    public static event System.Action OnSceneEnd;
    public static event System.Action OnActComplete;
    public static event System.Action OnTutorialEnd;

    public static Vector3 camStartPosition = new Vector3(10f, 6.3f, -7f);
    public static bool cloudsEnabled = false;
    public static bool increasedHand = false;

    public abstract void StartCutScene();

    private void OnEnable()
    {
        mainCamera = Camera.main;

        WorldManager.instance.teachPhase = TeachPhase.TEACH;

        StartCoroutine(InitCutscene());
    }

    private System.Collections.IEnumerator InitCutscene()
    {
        yield return new WaitForEndOfFrame();

        var tmpCC = Camera.main.GetComponent<CameraControl>();
        tmpCC.TutorialRaycastOn(true);
        tmpCC.TutorialRaycastOn(false);

        StartCutScene();

        OnSceneEnd += CutSceneEnd;
    }

    /// <summary>
    /// Оболочка над завершением катсцены
    /// </summary>
    public virtual void EndScene()
    {
        if (OnSceneEnd != null)
            OnSceneEnd();

        WorldManager.instance.teachPhase = TeachPhase.NOT_TEACH;
        currentSceneId = 0;
        Time.timeScale = 1;
        Destroy(this);
    }

    public void OnActCompleteHandler()
    {
        if (OnActComplete != null)
            OnActComplete();
    }

    protected void ResetActCompleteHandler()
    {
        // Removes every subscriber of the static event, including handlers added by other objects.
        OnActComplete = null;
    }

    private void CutSceneEnd()
    {
        OnSceneEnd -= CutSceneEnd;

        // Only the scene whose ID is 16 raises OnTutorialEnd; every scene still completes its own
        // quest.
        if (OnTutorialEnd != null && cutScene.ID == 16)
            OnTutorialEnd();

        QuestManager.instance.CompleteQuest(cutScene.ID);
    }
}
